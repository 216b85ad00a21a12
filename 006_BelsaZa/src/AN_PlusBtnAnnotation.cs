/// <summary>
/// Annotation choices for a plus button; ANNOTATION_NONE is the zero default.
/// </summary>
public enum AN_PlusBtnAnnotation
{
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE,
	ANNOTATION_INLINE
}
