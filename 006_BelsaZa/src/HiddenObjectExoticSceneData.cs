/*
 * Exotic variant of a hidden object scene: its task name gets an "_exotic" suffix, it loads the
 * plain scene's bundle, and it sits two positions after the plain scene.
 */
using ArticyEngine.Structures;

using System;

public class HiddenObjectExoticSceneData : BaseHiddenObjectSceneData
{
    public HiddenObjectExoticSceneData(BaseHiddenObjectScene hos) : base(hos, hos.FragmentName + "_exotic", TaskType.HiddenObject, Scenes.HiddenObjectScene, hos.Side)
    {
        BundleToLoad = hos.FragmentName;
        NeedToConfirmBeforeLoading = true;
    }

    public BaseHiddenObjectScene HiddenObjectScene
    {
        get { return this.ArticyObject as BaseHiddenObjectScene; }
    }

    /// <summary>
    /// Convert.ToSByte throws OverflowException if Position + 2 is above 127.
    /// </summary>
    public override sbyte Position { get { return Convert.ToSByte(this.HiddenObjectScene.Position + 2); } }
}
