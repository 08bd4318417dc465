/*
 * Delivers a named message to an object, its children too, or its parents too, as the
 * bbMessageDelivery value picks, with or without one argument. Unity's default options apply, so a
 * message that no script receives logs an error.
 */
using UnityEngine;

public static class bbGameObjectUtility {

	public static void PostMessage(GameObject argObject, bbMessageDelivery argDelivery, string argMessage) {
		switch (argDelivery) {
		case bbMessageDelivery.SendMessage:			argObject.SendMessage(argMessage);			break;
		case bbMessageDelivery.BroadcastMessage:	argObject.BroadcastMessage(argMessage);		break;
		case bbMessageDelivery.SendMessageUpwards:	argObject.SendMessageUpwards(argMessage);	break;
		// None lands here and sends nothing.
		default: break;
		}
	}

	public static void PostMessage(GameObject argObject, bbMessageDelivery argDelivery, string argMessage, object argValue) {
		switch (argDelivery) {
		case bbMessageDelivery.SendMessage:			argObject.SendMessage(argMessage, argValue);			break;
		case bbMessageDelivery.BroadcastMessage:	argObject.BroadcastMessage(argMessage, argValue);		break;
		case bbMessageDelivery.SendMessageUpwards:	argObject.SendMessageUpwards(argMessage, argValue);	break;
		default: break;
		}
	}
}
