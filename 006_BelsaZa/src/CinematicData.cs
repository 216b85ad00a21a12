/*
 * Wraps a BaseCinematic as a Cinematic task named after its fragment and played in the Cinematic
 * scene; Cinematic returns null for any other object type.
 */
using ArticyEngine.Structures;


[AssociatedArticyObject(typeof(BaseCinematic))]
public class CinematicData : TaskData
{
    public CinematicData(BaseCinematic cinematic) : base(cinematic, cinematic.FragmentName, TaskType.Cinematic, Scenes.Cinematic, 0)
    { }

    public BaseCinematic Cinematic
    {
        get { return this.ArticyObject as BaseCinematic; }
    }
}
