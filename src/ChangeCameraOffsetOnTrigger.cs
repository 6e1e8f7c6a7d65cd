/*
 * Responds to the default trigger enter and exit messages by switching the main camera's
 * GameCamera offset to m_Offset, and restores the earlier offset on exit when m_ResetOnExit is
 * set.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Change Camera Offset On Trigger")]

public class ChangeCameraOffsetOnTrigger : MonoBehaviour
{
    public Vector3 m_Offset;
    public bool m_ResetOnExit = true;

    private Vector3 m_vPreviousCameraOffset = Vector3.zero;
    private GameCamera m_CameraScript;

    private void Start()
    {
        m_CameraScript = Camera.main.GetComponent<GameCamera>();
    }

    private void Update()
    {
    }

    private void OnDefaultTriggerEnter()
    {
        if (m_CameraScript == null)
            return;

        // The offset in use at entry is saved so the exit handler can put it back; with
        // m_ResetOnExit off the new offset stays.
        m_vPreviousCameraOffset = m_CameraScript.Offset;
        m_CameraScript.Offset = m_Offset;
    }

    private void OnDefaultTriggerExit()
    {
        if (m_CameraScript == null)
            return;

        if (m_ResetOnExit)
        {
            m_CameraScript.Offset = m_vPreviousCameraOffset;
        }
    }
}
