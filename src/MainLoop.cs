/*
 * Unity entry point: Start pushes the Initialization environment, and the component then forwards
 * focus changes and each frame's deltaTime to the application.
 */
using UnityEngine;

public class MainLoop : MonoBehaviour
{

    void Start()
    {
        LanteTra.Environment.PushEnvironment(new DB.Environments.Initialization());
    }

    void OnApplicationFocus(bool focusState)
    {
        LanteTra.Application.SetFocusState(focusState);
    }

    void Update()
    {
        LanteTra.Application.UpdateCycle(Time.deltaTime);
    }
}
