namespace JniorSupportTool
{
    /// <summary>
    /// The Macro tab: the macro file editor.
    /// </summary>
    public class MacroControl : UserControlWithMainMenu
    {
        public bool FileChanged { get; set; }
    }
}
