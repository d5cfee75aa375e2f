/*
 * Sets or clears the Reminder flag of a non-null reminder. Setting is skipped for a
 * TutorialMessage whose LastSeen is earlier than its Modified, while clearing always applies.
 */
using MidBoss.GUI;
using MidBoss.GUI.Reminders;

namespace MidBoss {
  public static class IReminderExtensions {
    public static void SetReminder (this IReminder reminder, bool value = true)
    {
      if (reminder != null) {
        if (value) {
          if (reminder is TutorialMessage) {
            TutorialMessage msg = (TutorialMessage)reminder;
            if (msg.LastSeen >= msg.Modified)
              reminder.Reminder = true;
          }
          else {
            reminder.Reminder = true;
          }
        }
        else {
          reminder.Reminder = false;
        }
      }
    }
  }
}
