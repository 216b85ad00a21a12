using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// White countdown view.
/// </summary>
public interface IWhiteCountdownView : IGUIView
{
	/// <summary>
	/// Gets the length of the current animation.
	/// </summary>
	/// <value>The length of the animation.</value>
	float AnimationLength{ get; }

	/// <summary>
	/// Gets or sets the name of the current animation.
	/// </summary>
	/// <value>The name of the animation.</value>
	string CountdownAnimationName{ get; set; }
}
}
