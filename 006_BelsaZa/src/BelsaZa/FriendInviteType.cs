/*
 * Kind of friend request: a plain invite or a gift send.
 */
namespace BelsaZa
{
	public enum FriendInviteType
	{
		Invite,
		SendGift
	}
}
