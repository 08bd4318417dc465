/*
 * Reports a game event to a web endpoint as a GET request. SendAction builds the query string and
 * starts DoTransaction on this component, which waits for the request to finish and then hands it
 * to the optional callback.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("DorreFen Toolkit/App/AnalyticsManager")]
public class AnalyticsManager : MonoBehaviour {
	
	
	public string	gameId;
	public string	host = "http://analytics.example";
	
	public enum Action {
		GameStart = 0,
		GameQuit = 1,
		LevelLost = 2,
		LevelWon = 3,
		Player1Up = 4,
		PlayerDied = 5,
		PlayerScored = 6
	}

    public delegate void TransactionComplete(WWW argWww);
    
    public void SendAction(
        TransactionComplete argCallback,
        Action argAction, 
        string argLabel, 
        int argValue) 
    {
        // Constructing the WWW starts the request. Only the label is URL-escaped, and the action
        // is sent by name, so LevelWon sends a=LevelWon and not 3.
        WWW www = new WWW(
            host + "/action.php" + 
                "?g=" + gameId + 
                "&a=" + argAction.ToString("G") + 
                "&l=" + WWW.EscapeURL(argLabel) + 
                "&v=" + argValue);
   
        StartCoroutine(DoTransaction(www, argCallback));
    }
    
    public IEnumerator DoTransaction(
        WWW argWww,
        TransactionComplete argCallback)
    {
        yield return argWww;
        if (argCallback != null) {
            argCallback(argWww);
        }
    }
}
