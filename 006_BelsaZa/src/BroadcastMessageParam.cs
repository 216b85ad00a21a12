/*
 * When broadcasting is enabled, sends the message to this object and its children, passing "all".
 */
using UnityEngine;

public class BroadcastMessageParam : MonoBehaviour
{
    private void BroadcastMessage(string message)
    {
        if (!LockInputManager.IsBroadcastEnabled)
        {
            return;
        }

        gameObject.BroadcastMessage(message, "all", SendMessageOptions.DontRequireReceiver);
    }
}
