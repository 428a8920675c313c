// Stand-in for the on-screen touch joystick (a device): it turns the drag that the host gives, in
// joystick radii, into an angle (0 up, +pi/2 right) and a force (0 to 1), both 0 on release.
using System;
using UnityEngine;

public class JoystickCircle : MonoBehaviour
{
	public float outputAngleRad;
	public float outputForce;

	public void Drag(float x, float y)
	{
		outputAngleRad = MathF.Atan2(x, y);
		outputForce = Math.Min(1, MathF.Sqrt(x * x + y * y));
	}

	public void Release() => outputAngleRad = outputForce = 0;
}
