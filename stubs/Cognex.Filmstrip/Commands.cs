// Stand-in for an outside filmstrip library that no registry serves: the playback and recording commands.
using System;
using System.Linq;
using System.Windows.Input;

namespace Cognex.Filmstrip.Commands
{
    /// <summary>
    /// A command on a filmstrip controller; WPF asks again whether it can run when commands are
    /// requeried.
    /// </summary>
    public abstract class ControllerCommand : ICommand
    {
        protected ControllerCommand(Controller controller)
        {
            Controller = controller;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected Controller Controller { get; }

        protected bool CanPlay => Controller?.Subject?.Replayer?.CanPlay == true
                                  && Controller.Filmstrip?.Frames.Count > 0
                                  && Controller.State.SubjectState == SubjectState.Hydrated;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        protected int CurrentIndex => Controller.Filmstrip.Frames.IndexOf(Controller.CurrentFrame);

        protected void PlayAt(int index) => Controller.Play(Controller.Filmstrip.Frames[Math.Clamp(index, 0, Controller.Filmstrip.Frames.Count - 1)]);
    }

    public class PlayFromCurrentCommand : ControllerCommand
    {
        public PlayFromCurrentCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay;
        public override void Execute(object parameter) => Controller.PlayFromCurrent();
    }

    public class StopPlayingCommand : ControllerCommand
    {
        public StopPlayingCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => Controller?.State.SubjectState == SubjectState.Playing;
        public override void Execute(object parameter) => Controller.StopPlaying();
    }

    public class PlayFirstCommand : ControllerCommand
    {
        public PlayFirstCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay;
        public override void Execute(object parameter) => PlayAt(0);
    }

    public class PlayPreviousCommand : ControllerCommand
    {
        public PlayPreviousCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay && CurrentIndex > 0;
        public override void Execute(object parameter) => PlayAt(CurrentIndex - 1);
    }

    public class PlayNextCommand : ControllerCommand
    {
        public PlayNextCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay && CurrentIndex < Controller.Filmstrip.Frames.Count - 1;
        public override void Execute(object parameter) => PlayAt(CurrentIndex + 1);
    }

    public class PlayLastCommand : ControllerCommand
    {
        public PlayLastCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay;
        public override void Execute(object parameter) => PlayAt(Controller.Filmstrip.Frames.Count - 1);
    }

    public class ReplayFrameCommand : ControllerCommand
    {
        public ReplayFrameCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => CanPlay && Controller.CurrentFrame != null;
        public override void Execute(object parameter) => Controller.Play(Controller.CurrentFrame);
    }

    public class ToggleLoopingCommand : ControllerCommand
    {
        public ToggleLoopingCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) => Controller != null;
        public override void Execute(object parameter) => Controller.Looping = !Controller.Looping;
    }

    public class ToggleRecordingCommand : ControllerCommand
    {
        public ToggleRecordingCommand(Controller controller) : base(controller)
        {
        }

        public override bool CanExecute(object parameter) =>
            Controller?.State.SubjectState == SubjectState.Recording
            || Controller?.State.SubjectState == SubjectState.Hydrated && Controller.Subject?.Recorder?.CanRecord == true;

        public override void Execute(object parameter)
        {
            if (Controller.State.SubjectState == SubjectState.Recording)
            {
                Controller.StopRecording();
            }
            else
            {
                Controller.StartRecording();
            }
        }
    }
}
