using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Services.Dialog
{
    /// <summary>
    /// The content of a dialog: its title and the texts and states of its OK, cancel and optional
    /// actions.
    /// </summary>
    public abstract partial class DialogViewModelBase : ReactiveObject
    {
        [Reactive] public partial string WindowTitle { get; set; }
        [Reactive] public partial string OkActionMessage { get; set; } = "OK";
        [Reactive] public partial string CancelActionMessage { get; set; } = "Cancel";
        [Reactive] public partial string OptionalActionMessage { get; set; }
        [Reactive] public partial bool IsOkActionEnabled { get; set; } = true;
        [Reactive] public partial bool IsCancelActionEnabled { get; set; } = true;
        [Reactive] public partial bool IsCancelActionVisible { get; set; } = true;
        [Reactive] public partial bool IsOptionalActionEnabled { get; set; }
        [Reactive] public partial bool IsOptionalActionVisible { get; set; }
    }
}
