/*
 * Holds the name and on or off state of a single digital I/O line.
 */
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    public class DioStatus : ReactiveObject
    {
        /// <summary>
        /// Both values are set only here, since the setters are private.
        /// </summary>
        public DioStatus(string name, bool lineState)
        {
            LineName = name;
            LineState = lineState;
        }

        public string LineName { get; private set; }

        public bool LineState { get; private set; }
    }
}
