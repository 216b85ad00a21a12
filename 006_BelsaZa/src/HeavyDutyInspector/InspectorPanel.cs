/*
 * Inspector layout enums; CommentType runs Error 0, Info 1, None 2, Warning 3.
 */
using UnityEngine;

namespace HeavyDutyInspector {
	public enum Alignment { Left, Center, Right }
	public enum Style { Box, Line }
	public enum CommentType { Info = 1, Warning = 3, Error = 0, None = 2 }

}
