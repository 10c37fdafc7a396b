/*
 * Turns a boolean floor grid into text, sends it to the other clients in a Photon event, and on
 * receipt rebuilds the grid and hands it to the child Generation component. Rows end with ':' and
 * cells end with ',', so sender and receiver both depend on this text format. The same handler
 * counts player-ready events in a static counter, which is reset when the component is enabled
 * while connected. OnEnable attaches the handler only when connected, and OnDisable detaches it.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Text;
using UnityEngine;

public class GenerateSync : MonoBehaviour, IOnEventCallback
{
    public static int playersCount = 0;

    public void SendFloor(bool[, ] floor)
    {
        Debug.Log("SendFloor!");
        Debug.Log("floor x: " + floor.GetLength(0));
        Debug.Log("floor y: " + floor.GetLength(1));
        StringBuilder floorText = new StringBuilder();

        // The row index runs over the first dimension and the column over the second, so the 2x3
        // grid [[1,0,1],[0,0,1]] becomes "1,0,1,:0,0,1,:".
        for (int y = 0; y < floor.GetLength(0); y++)
        {
            for (int x = 0; x < floor.GetLength(1); x++)
                floorText.Append((floor[y, x] ? "1" : "0") + ",");

            floorText.Append(":");
        }

        Debug.Log("Floor: " + floorText.ToString());
        ConsoleProDebug.Watch("Raise Event Send", "Floor: " + floorText);
        // Общие данные об отсылаемом сообщении.
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        // Обязательства по нарочной доставке сообщения
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent((byte) PR_RaiseEvents.event_sendFloor, floorText.ToString(), raiseEventOptions, sendOptions);
        // senders - тот, кто отправил, - игнорирует
        // others - все остальные, кроме отправившего, получают 
        Debug.Log("Floor sended!");
    }

    public void OnEvent(EventData photonEvent)
    {
        Debug.Log("EVENT: " + ((PR_RaiseEvents) photonEvent.Code).ToString());
        PR_RaiseEvents eventCode = (PR_RaiseEvents) photonEvent.Code;
        switch (eventCode)
        {
            case PR_RaiseEvents.event_playerReady:
                playersCount++;
                Debug.Log("plaeyrsCount: " + playersCount);
                break;

            case PR_RaiseEvents.event_sendFloor:
                ConsoleProDebug.Watch("Raise Event Get 1", "Get floor!");
                Debug.Log("OnEvent: " + photonEvent.Code);
                string floorData = photonEvent.CustomData as string;
                if (floorData == null) break;
                ConsoleProDebug.Watch("Raise Event Get 2", "Getted Floor: " + floorData);
                string[] floorPoints = floorData.Split(':');
                // For "1,0,1,:0,0,1,:" the split gives "1,0,1,", "0,0,1," and an empty last piece;
                // the first row splits into four pieces, so the width read here is 4 and the grid
                // built below is 2x3.
                int floorWidth = floorPoints[0].Split(',').Length;
                bool rectangular = true;
                // The last piece is skipped because it is the empty tail; a row of any other
                // length drops the whole message.
                for (int y = 0; y < floorPoints.Length - 1 && rectangular; y++)
                    rectangular = floorPoints[y].Split(',').Length == floorWidth;
                if (!rectangular) break;
                // The current floor is replaced by an empty one before the received map is set on
                // it.
                GetComponentInChildren<Generation>().floor = new Floor(0, 0);
                // Each row and each cell ends with its separator, so the last split piece is empty.
                bool[, ] boolMap = new bool[floorPoints.Length - 1, floorWidth - 1];
                ConsoleProDebug.Watch("Raise Event Get 3", "Array size:" + boolMap.GetLength(0) + "x" + boolMap.GetLength(1));
                for (int y = 0; y < floorPoints.Length; y++)
                {
                    if (!string.IsNullOrEmpty(floorPoints[y]))
                    {
                        string[] xArray = floorPoints[y].Split(',');
                        // The bound on the map width skips each row's empty trailing piece.
                        for (int x = 0; x < xArray.Length && x < boolMap.GetLength(1); x++)
                        {
                            int digit = 0;
                            // A cell is true only when its text parses to exactly 1; anything else
                            // leaves it false.
                            if (!string.IsNullOrEmpty(xArray[x]) && int.TryParse(xArray[x], out digit))
                                boolMap[y, x] = digit == 1 ? true : false;
                        }
                    }
                }

                GetComponentInChildren<Generation>().floor.SetBoolMap(boolMap);
                GetComponentInChildren<Generation>().WasGetBoolMap = true;
                break;
        }
    }

    public void OnEnable()
    {
        if (PhotonNetwork.IsConnected)
        {
            playersCount = 0;
            PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
        }
    }

    public void OnDisable()
    {
        PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
    }
}
