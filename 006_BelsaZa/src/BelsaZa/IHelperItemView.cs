/*
 * View contract for a helper item button. Bind takes the same Helper and HelperItemType that
 * IHelperItemModel holds, and the view tracks selection and initialization flags, cooldown end,
 * and flash feedback for the button, invite and OS share.
 */
namespace BelsaZa
{
    public interface IHelperItemView : IGUIView
    {
        void Reset ();

        void Bind (Helper helper, HelperItemModel.HelperItemType type);

        TaskData.Side Side { get; }

        void ButtonPressed ();

        void Deselect ();

        void Select ();

        void OnCooldownEnded ();

        bool IsSelected { get; set; }

        bool IsInitializing { get; set; }

        void FlashButton ();

        void FlashInviteHelper ();

        void FlashOSShareHelper ();
    }
}
