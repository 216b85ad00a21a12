/*
 * Case progress states; a zero-initialized value is None, while DEFAULT is the last member, 5.
 */
namespace BelsaZa
{
	public enum CaseProgressType
	{
		None,
		ChapterInProgress,
		ChapterCompleted,
		LKChapterInProgress,
		LKChapterCompleted,
		DEFAULT
	}
}
