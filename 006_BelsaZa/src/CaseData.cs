/*
 * Wraps a BaseCase as a task of type Case with an empty task name and no scene, and adds the
 * case's map position and case number.
 */
using ArticyEngine.Structures;

using UnityEngine;

public class CaseData : TaskData
{
    public CaseData(BaseCase caseData, Vector2 position, int caseNumber) : base(caseData, string.Empty, TaskType.Case, Scenes.None, 0)
    {
        Position = position;
        CaseNumber = caseNumber;
    }

    public BaseCase Case
    {
        get { return this.ArticyObject as BaseCase; }
    }

    public Vector2 Position { get; private set; }

    public int CaseNumber { get; private set; }
}
