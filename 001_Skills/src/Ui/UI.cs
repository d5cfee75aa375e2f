/*
 * Creates one instance of each window and registers each one with the renderer, which draws them
 * in the order they were added.
 */
using MidBossClassic.Render;

namespace MidBossClassic.Ui
{
    /// <summary>
    /// All the game's windows, drawn by the renderer in this order.
    /// </summary>
    public class UI
    {
        public TitleScreen TitleScreen = new TitleScreen();
        public BottomPane BottomPane = new BottomPane();
        public TextLog TextLog = new TextLog();
        public StatsPane StatsPane = new StatsPane();
        public SkillPane SkillPane = new SkillPane();
        public FormPane FormPane = new FormPane();
        public PossessPane PossessPane = new PossessPane();
        public DeathScreen DeathScreen = new DeathScreen();
        public MainMenu MainMenu = new MainMenu();
        public OptionsMenu Options = new OptionsMenu();

        /// <summary>
        /// Order sets layering: the title screen is drawn first, under everything, and the options
        /// menu last, over every other window; for example, the death screen covers the possess
        /// pane.
        /// </summary>
        public UI(Renderer renderer)
        {
            renderer.Renderables.Add(TitleScreen);
            renderer.Renderables.Add(BottomPane);
            renderer.Renderables.Add(TextLog);
            renderer.Renderables.Add(StatsPane);
            renderer.Renderables.Add(SkillPane);
            renderer.Renderables.Add(FormPane);
            renderer.Renderables.Add(PossessPane);
            renderer.Renderables.Add(DeathScreen);
            renderer.Renderables.Add(MainMenu);
            renderer.Renderables.Add(Options);
        }
    }
}
