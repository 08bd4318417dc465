/// <summary>
/// How a message reaches its object: not at all, the object, its children too, or its parents
/// too.
/// </summary>
public enum bbMessageDelivery {
	None,
	SendMessage,
	BroadcastMessage,
	SendMessageUpwards
}
