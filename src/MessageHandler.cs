using UnityEngine;

/// <summary>
/// A receiver on the SceneManager's message bus. Every message goes to every live handler; each one
/// checks MessageData.To itself and returns true when it took the message.
/// </summary>
public abstract class MessageHandler : MonoBehaviour
{
	public abstract bool MessageReciever(MessageData data);
}
