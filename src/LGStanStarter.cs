/*
 * Waits for the game service to report a connection or disconnection, or for ten seconds to pass,
 * and then loads the "lgAppMain" scene once.
 */
using UnityEngine;

public class LGStanStarter : MonoBehaviour
{
    private bool started = false;

    void Awake ()
    {
        SA_Singleton<UM_GameServiceManager>.Instance.Connect();
        
        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;

        // If the service is already connected when this runs, the scene loads right away without
        // waiting for an event.
        if (SA_Singleton<UM_GameServiceManager>.instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            OnPlayerConnected();
        }
    }

    void Update ()
    {
        // After ten seconds the scene loads anyway, by the disconnected path. start() ignores the
        // calls made in later frames.
        if (Time.timeSinceLevelLoad > 10.0f)
        {
            OnPlayerDisconnected();
        }
    }

    private void OnPlayerConnected()
    {
        Debug.Log("Player Connected");

        start();
    }

    private void OnPlayerDisconnected()
    {
        Debug.Log("Player Disconnected");

        start();
    }

    private void start()
    {
        // The flag keeps the scene load to a single call, even though Update keeps calling in
        // every frame after the timeout.
        if (started)
        {
            return;
        }

        started = true;

        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;

        Application.LoadLevel("lgAppMain");
    }
}
