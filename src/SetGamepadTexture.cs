/*
 * Shows the on-screen icon for one gamepad button. Each frame, while a gamepad is enabled and a
 * button is chosen, it builds a texture name from the connected gamepad type and the button, loads
 * it from Resources and sizes the transform to match. The UITexture is disabled when no button is
 * set, the gamepad is off, or the texture is not found.
 */
using UnityEngine;

public class SetGamepadTexture : MonoBehaviour
{
    /// <summary>
    /// Selects which button icon to show; BUTTON_NONE hides the texture.
    /// </summary>
    public EGamepadButton m_GamepadButton;

    private UITexture m_UITexture;

    public EGamepadButton GamepadButton
    {
        get { return m_GamepadButton; }
        set { m_GamepadButton = value; }
    }

    // Use this for initialization
    void Start()
    {
        m_UITexture = GetComponent<UITexture>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_UITexture == null)
            return;

        // Until the InputManager reports loaded, the texture keeps whatever enabled state it had.
        if (!InputManager.isLoaded)
            return;

        if (m_GamepadButton != EGamepadButton.BUTTON_NONE && InputManager.Instance.IsGamepadEnabled())
        {
            m_UITexture.enabled = true;

            // The name is a gamepad prefix plus a button suffix: XBOX360 with BUTTON_A gives
            // "360ButtonA", loaded from "Textures/360ButtonA".
            string sTextureName = string.Empty;

            // Get the gamepad type
            if (InputManager.Instance.GetGamepadType() == InputManager.EInputGamepadType.MOGA_POCKET ||
                InputManager.Instance.GetGamepadType() == InputManager.EInputGamepadType.MOGA_PRO)
            {
                // Both Moga models share one set of icons. Any type other than Moga or XBOX360
                // adds no prefix, giving names such as "ButtonA".
                sTextureName = "Moga";
            }
            else if (InputManager.Instance.GetGamepadType() == InputManager.EInputGamepadType.XBOX360)
            {
                sTextureName = "360";
            }

            if (m_GamepadButton == EGamepadButton.BUTTON_A)
            {
                sTextureName += "ButtonA";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_B)
            {
                sTextureName += "ButtonB";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_X)
            {
                sTextureName += "ButtonX";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_Y)
            {
                sTextureName += "ButtonY";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_L1)
            {
                sTextureName += "ButtonL1";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_L2)
            {
                sTextureName += "ButtonL2";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_R1)
            {
                sTextureName += "ButtonR1";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_R2)
            {
                sTextureName += "ButtonR2";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_LS)
            {
                sTextureName += "ButtonLS";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_RS)
            {
                sTextureName += "ButtonRS";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_DPAD_UP)
            {
                sTextureName += "ButtonDPADUP";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_DPAD_LEFT)
            {
                sTextureName += "ButtonDPADLEFT";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_DPAD_RIGHT)
            {
                sTextureName += "ButtonDPADRIGHT";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_DPAD_DOWN)
            {
                sTextureName += "ButtonDPADDOWN";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_START)
            {
                sTextureName += "ButtonStart";
            }
            else if (m_GamepadButton == EGamepadButton.BUTTON_SELECT)
            {
                sTextureName += "ButtonSelect";
            }

            // An empty name, with no prefix and a button outside the list above, skips loading and
            // leaves the previous texture in place with enabled still true.
            if (!string.IsNullOrEmpty(sTextureName))
            {
                // The texture is loaded and assigned again every frame while the icon is shown, so
                // a change of gamepad type or button appears on the next frame.
                m_UITexture.mainTexture = (Texture)Resources.Load("Textures/" + sTextureName);
                
                if (m_UITexture.mainTexture != null)
                {
                    // Scales the transform to the texture's pixel size: a 64 by 32 texture gives
                    // scale (64, 32, 1).
                    this.transform.localScale = new Vector3(m_UITexture.mainTexture.width, m_UITexture.mainTexture.height, 1);
                }
                else
                {
                    // A missing resource hides the icon instead of showing an empty texture.
                    m_UITexture.enabled = false;
                }
            }
        }
        else
        {
            m_UITexture.enabled = false;
        }
    }
}
