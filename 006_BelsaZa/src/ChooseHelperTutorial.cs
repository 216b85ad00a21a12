/// <summary>
/// A tutorial step with no interaction: playing it runs the base behaviour and immediately
/// completes the step, using the launch controller's tutorial box container.
/// </summary>
public class ChooseHelperTutorial : Tutorial {
    public ChooseHelperTutorial(TutorialData data, HoLaunchController controller) : base(controller.TutorialBoxContainer) {
        InitializeValues(data);
    }

    protected override void InitializeValues(TutorialData data) {
        base.InitializeValues(data);
    }

    public override void Play() {
        base.Play();
        CompleteStep();
    }

    protected override void NotifyComplete() {
        base.NotifyComplete();
    }
}
