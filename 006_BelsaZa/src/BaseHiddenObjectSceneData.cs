/*
 * Hidden-object task data base: forwards all constructor arguments to TaskData and makes
 * subclasses supply a Position.
 */
using ArticyEngine;

public abstract class BaseHiddenObjectSceneData : TaskData
{
    public abstract sbyte Position { get; }

    protected BaseHiddenObjectSceneData(IArticyObject articyObject, string taskName, TaskType taskType, Scenes scene, sbyte sideByte)
        : base(articyObject, taskName, taskType, scene, sideByte)
    {
    }
}
