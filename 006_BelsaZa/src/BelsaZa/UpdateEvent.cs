/*
 * Names two update kinds, a view refresh and an achievement refresh.
 */
namespace BelsaZa
{
public enum UpdateEvent { RefreshView, RefreshAchievement }
}
