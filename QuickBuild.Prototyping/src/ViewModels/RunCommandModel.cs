/*
 * Holds the icon, label and command kind for one entry in the run-command selector.
 */
using System.Windows.Media; 
namespace QuickBuild.Prototyping.ViewModels {
    public class RunCommandModel {
        public ImageSource Icon { get; set; }
        public string DisplayText { get; set; }
        public RunCommandType CommandType { get; set; }
    }
}
