/*
 * Animates the alpha of the "_Color" property on every material of this renderer. It either jumps
 * to a random value in [m_Min, m_Max] each frame or sweeps up and down between them at m_Speed
 * units per second.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/FX/Alpha Variation")]

public class FXAlphaVariation : MonoBehaviour
{

    public float m_Min = 0.0f;
    public float m_Max = 1.0f;
    public float m_Speed = 1.0f;
    public bool m_Random = false;

    private float m_fCurrentValue = 0.0f;

    private bool m_bIncreasing = true;

    private List<Material> m_vMaterials = new List<Material>();

    private void Start()
    {
        // renderer.materials gives this renderer its own material instances, so the alpha change
        // does not reach other objects sharing the material.
        foreach (Material mat in renderer.materials)
        {
            m_vMaterials.Add(mat);
        }

        m_fCurrentValue = m_Min;
    }

    private void Update()
    {
        if (m_Random)
        {
            // A fresh random value each frame gives a flicker rather than a smooth fade.
            m_fCurrentValue = Random.Range(m_Min, m_Max);
        }
        else
        {
            // only variation, don't destroy when reaches min
            if (m_bIncreasing)
            {
                // With m_Min 0, m_Max 1 and m_Speed 0.5, the value climbs for 2 seconds and then
                // falls for 2.
                m_fCurrentValue += m_Speed * Time.deltaTime;
                if (m_fCurrentValue >= m_Max)
                {
                    m_bIncreasing = false;
                }
            }
            else
            {
                m_fCurrentValue -= m_Speed * Time.deltaTime;
                if (m_fCurrentValue <= m_Min)
                {
                    m_bIncreasing = true;
                }
            }

            // The last step can overshoot the limit; clamping keeps alpha inside the range while
            // the direction has already flipped.
            m_fCurrentValue = Mathf.Clamp(m_fCurrentValue, m_Min, m_Max);
        }

        for (int i = 0; i < m_vMaterials.Count; i++)
        {
            Color aux = m_vMaterials[i].GetColor("_Color");
            aux.a = m_fCurrentValue;
            m_vMaterials[i].SetColor("_Color", aux);
        }
    }
}
