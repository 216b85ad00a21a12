/*
 * Task data for one hidden-object scene: its asset bundle is the fragment name, it asks for
 * confirmation before loading, and it costs energy, using the master cost once the user has
 * masterized this scene.
 */
using ArticyEngine.Structures;
using Taldavex;

[AssociatedArticyObject(typeof(BaseHiddenObjectScene))]
public class HiddenObjectSceneData : BaseHiddenObjectSceneData
{
    public HiddenObjectSceneData(BaseHiddenObjectScene hos)
        : base(hos, hos.FragmentName, TaskType.HiddenObject, Scenes.HiddenObjectScene, hos.Side)
    {
        BundleToLoad = hos.FragmentName;
        NeedToConfirmBeforeLoading = true;
    }

    public BaseHiddenObjectScene HiddenObjectScene { get { return ArticyObject as BaseHiddenObjectScene; } }

    public override sbyte Position { get { return HiddenObjectScene.Position; } }
    /// <summary>
    /// Exotic when Position is a multiple of three: 0, 3 and -3 qualify, 1 and 2 do not.
    /// </summary>
    public bool IsExotic => Position % 3 == 0;

    public override ResourceType GetRessourceType()
    {
        return ResourceType.Energy;
    }

    public override int GetTaskCost()
    {
        if (TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(TaskName).IsMasterized.Value)
            return SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost;
        else
            return SwrveConfig.Get<EconomyConfig>().HoEnergyCost;
    }
}
