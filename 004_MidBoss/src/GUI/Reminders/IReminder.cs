/*
 * Contract for hints or reminders with a settable Reminder flag, reminder text and an
 * ExperienceLevel.
 */
using MidBoss.GUI.TutorialMessages;
using System;

namespace MidBoss.GUI.Reminders
{
    public interface IReminder
    {
        bool IsHint { get; }
        bool Reminder { get; set; }
        String ReminderText { get; }
        ExperienceLevel ReminderExperience { get; }
    }
}
