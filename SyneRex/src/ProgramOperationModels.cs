namespace SyneRex
{
    /// <summary>
    /// One step of a motion program: its operation type, label and parameter values by name.
    /// </summary>
    internal sealed class ProgramOperationRowModel
    {
        public string Type { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>(StringComparer.Ordinal);
    }

    /// <summary>
    /// An operation that can be added to a program, with its parameters' defaults.
    /// </summary>
    internal sealed class ProgramOperationTypeOption
    {
        public ProgramOperationTypeOption(string type, string displayText, string description, params (string Name, string DefaultValue, string Description)[] parameters)
        {
            Type = type;
            DisplayText = displayText;
            Description = description;
            Parameters = parameters;
        }

        public string Type { get; }
        public string DisplayText { get; }
        public string Description { get; }
        public IReadOnlyList<(string Name, string DefaultValue, string Description)> Parameters { get; }

        /// <summary>
        /// Image size of the step: 4 bytes plus 4 for each parameter.
        /// </summary>
        public int DefaultSize => 4 + 4 * Parameters.Count;
    }

    public enum UiLanguage
    {
        Simplified
    }

    /// <summary>
    /// Motion system settings as saved on the controller.
    /// </summary>
    internal sealed class MotionSystemConfigModel
    {
    }

    /// <summary>
    /// Operation panel window.
    /// </summary>
    internal sealed class OperationPanelForm : Form
    {
    }
}
