/*
 * Shows a hint message for five seconds when ShowInfo is called. It does nothing while the world
 * is unloaded or a tutorial plays. ShowInfo reopens the message window, spawns a pooled particle 5
 * units above the panel, opens the message for m_StringKey and arms the countdown. Update
 * decrements the countdown and closes the window when it runs out. Start substitutes a placeholder
 * key when none is set and pre-fills the pool with five particles.
 */
using UnityEngine;

/// <summary>
/// Provides useful hints to the player.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Info Panel")]
public class InfoPanel : MonoBehaviour
{
    public string m_StringKey = string.Empty;

    const float INFO_PANEL_SHOW_TIME = 5.0f;
    float m_fShowTime = 0.0f;

    private void Start()
    {
        if (string.IsNullOrEmpty(m_StringKey))
        {
            m_StringKey = "<InfoPlaceholder>";
        }

        // Preload particle
        PoolManager.Instance.Fill(Resources.Load("PanelInfoParticles"), 5);
    }

    private void Update()
    {
        // Count to close the message
        if (m_fShowTime > 0.0f)
        {
            m_fShowTime -= Time.deltaTime;
            // Closing is attempted only on the frame the timer crosses zero. If a tutorial is
            // playing then, the window stays open and is not retried.
            if (m_fShowTime <= 0.0f && !World.Instance.IsPlayingTutorial())
            {
                World.Instance.CloseMessageWindow();
            }
        }
    }

    public void ShowInfo()
    {
        if (!World.isLoaded)
            return;

        // No show tips when on tutorial
        if (!World.Instance.IsPlayingTutorial())
        {
            World.Instance.ReopenMessageWindow();

            // Particles info
            PoolManager.Instance.InstantiateObject(Resources.Load("PanelInfoParticles"), this.transform.position + new Vector3(0.0f, 5.0f, 0.0f), Quaternion.identity, true);

            // Display info
            World.Instance.OpenMessageWindow(m_StringKey, null, true, EGamepadButton.BUTTON_NONE);
            // Each call restarts the full five seconds.
            m_fShowTime = INFO_PANEL_SHOW_TIME;
        }
    }
}
