/*
 * Pairs a world position with one of eight landing directions and converts the direction into an
 * angle in degrees and a unit vector on the XZ plane.
 */
using UnityEngine;

public class LandingTarget {
    Vector3 vLandingTarget = new Vector3(-1.0f,-1.0f,-1.0f);
    ELandingType eType;

    public LandingTarget(Vector3 _vPosition, ELandingType _eType)
    {
        vLandingTarget = _vPosition;
        eType = _eType;
    }

    public Vector3 GetPosition()
    {
        return vLandingTarget;
    }

    public ELandingType GetLandingType()
    {
        return eType;
    }

    //Angle 0 is the right side
    public float GetAngle()
    {
        // Angles step by 45 degrees anticlockwise from right through top; any value outside the
        // eight listed falls through to 0.
        if (eType == ELandingType.LANDING_RIGHT)
            return 0.0f;
        else if (eType == ELandingType.LANDING_TOP_RIGHT)
            return 45.0f;
        else if (eType == ELandingType.LANDING_TOP)
            return 90.0f;
        else if (eType == ELandingType.LANDING_TOP_LEFT)
            return 135.0f;
        else if (eType == ELandingType.LANDING_LEFT)
            return 180.0f;
        else if (eType == ELandingType.LANDING_BOTTOM_LEFT)
            return -135.0f;
        else if (eType == ELandingType.LANDING_BOTTOM)
            return -90.0f;
        else if (eType == ELandingType.LANDING_BOTTOM_RIGHT)
            return -45.0f;

        return 0.0f;
    }

    public Vector3 GetAngleVector()
    {
        // Example: LANDING_TOP_LEFT gives 135 degrees and the vector (cos 135, 0, sin 135), about
        // (-0.707, 0, 0.707), so top maps to +Z.
        float fAngleRad = GetAngle() * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(fAngleRad), 0.0f, Mathf.Sin(fAngleRad));
    }
}
