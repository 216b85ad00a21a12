/// <summary>
/// Parallax element with a layer index that can be read and written.
/// </summary>
public interface ParallaxElement
{
	int LayerIndex
	{
		get;
		set;
	}
}
