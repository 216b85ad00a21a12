using BelsaZa;

/// <summary>
/// State object for a helper item view, initialised with its parent view and Helper, and handling
/// presses and selection.
/// </summary>
public interface IHelperItemState
{
	void Init(IHelperItemView parent, Helper helper);

	void LeaveState();

	void ButtonPressed();

	void Select();

	void Deselect();
}
