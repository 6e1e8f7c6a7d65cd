/*
 * Flashes the scene's directional lights during randomly timed thunder. Start records each light's
 * intensity and schedules the first strike 15 to 20 seconds ahead. Update counts that down only
 * while no thunder runs, then starts a 1.5 to 2 second strike, plays the "Thunder" sound and
 * reschedules. While the strike lasts, UpdateThunder sets each light every frame to either its
 * boosted or its recorded intensity, and it leaves all of them at the recorded value when the
 * strike ends.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/FX/Storm")]

public class FXStorm : MonoBehaviour
{
	public float m_LightIntensityMultiplier = 4.0f;	
	public int m_LightBlinkChance = 5;

    /// <summary>
    /// Pairs a light with its starting colour and intensity, so the boost is computed from the
    /// original and the light can return to it.
    /// </summary>
    class FXStormLightDefaultSettings
    {
        private Light m_Light;
        private Color m_Color;
        private float m_fIntensity;

        public FXStormLightDefaultSettings(Light _light, Color _color, float _fIntensity)
        {
            m_Light = _light;
            m_Color = _color;
            m_fIntensity = _fIntensity;
        }

        public Light LightObject
        {
            get { return m_Light; }
            set { m_Light = value; }
        }

        public Color DefaultColor
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public float DefaultIntensity
        {
            get { return m_fIntensity; }
            set { m_fIntensity = value; }
        }
    }

    private List<FXStormLightDefaultSettings> m_vLights = new List<FXStormLightDefaultSettings>();

    private bool m_bThunder = false;
    private float m_fThunderTime = 0.0f;
    private float m_fNextThunderTime = 0.0f;

	private SoundSource 	m_SoundSource;

	private void Start()
	{
        Light[] lights = Light.GetLights(LightType.Directional, LayerMask.NameToLayer("Default") << 1);
        foreach (Light light in lights)
        {
            if (light != null)
            {
                FXStormLightDefaultSettings lightSettings = new FXStormLightDefaultSettings(light, light.color, light.intensity);
                if (lightSettings != null)
                {
                    m_vLights.Add(lightSettings);
                }
            }
        }        

        m_fNextThunderTime = Random.Range(15.0f, 20.0f);

        m_SoundSource = GetComponent<SoundSource> ();
	}
	
	private void Update()
	{
        // In debug builds holding O forces a strike. While the key is held this fires every frame,
        // restarting the strike time and the sound each time.
        if ((m_fNextThunderTime <= 0.0f) ||
            (Debug.isDebugBuild && Input.GetKey(KeyCode.O)))
        {
            m_bThunder = true;
            m_fThunderTime = Random.Range(1.5f, 2.0f);

            m_fNextThunderTime = Random.Range(15.0f, 20.0f);

			if ( m_SoundSource != null )
			{
				m_SoundSource.PlaySoundFromList("Thunder");
			}
        }

        // The countdown to the next strike pauses while a strike is running.
        if (!m_bThunder)
        {
            m_fNextThunderTime -= Time.deltaTime;
        }

        if (m_bThunder)
        {
            UpdateThunder();
        }
	}

    private void UpdateThunder()
    {
        if (m_fThunderTime > 0.0f)
        {
            m_fThunderTime -= Time.deltaTime;

            for (int i = 0; i < m_vLights.Count; i++)
            {
                // Random.Range with ints excludes 100, so the roll is 0 to 99. With
                // m_LightBlinkChance 5 the light is boosted on rolls 6 to 99, which is 94 out of
                // 100.
                bool bBlink = (Random.Range(0, 100) > m_LightBlinkChance);

                // On the frame the timer reaches zero, every light takes the else branch, so the
                // strike ends with all lights back at their recorded intensity.
                if (m_fThunderTime > 0.0f && bBlink)
                {
                    m_vLights[i].LightObject.intensity = m_vLights[i].DefaultIntensity * m_LightIntensityMultiplier;
                }
                else
                {
                    m_vLights[i].LightObject.intensity = m_vLights[i].DefaultIntensity;
                }
            }

            if (m_fThunderTime <= 0.0f)
            {
                m_bThunder = false;
            }
        }
    }
}
