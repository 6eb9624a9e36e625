  /*
   * Drives a directional light from the time of day, rotating it around the vertical axis
   * CirclesPerDay times a day while its elevation and brightness rise and fall.
   */
  using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class DayNightController : MonoBehaviour {
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Light SunLight;

	private float solarAltitude;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public float CirclesPerDay = 1f;

	// 1 circle = 1 day

	void Update () {
		var dayLength = TimeAddon.GetSecondsOfADay() / 2f / this.CirclesPerDay;		// day is half circle
		var time = TimeAddon.GetSecondsSinceToday();
		// The whole part is dropped next, leaving the fraction of the current circle.
		var solarlongitude = time / (TimeAddon.GetSecondsOfADay() / this.CirclesPerDay);
		solarlongitude -= Mathf.Floor(solarlongitude);

		// PingPong goes 0→1→0 over two day lengths; at CirclesPerDay 1, noon gives 1.
		this.solarAltitude = Mathf.PingPong(time, dayLength) / dayLength;

		var solarLongitudeInDegree = solarlongitude * 360 + 225;
		var solarAltitudeInDegree = this.solarAltitude * 45;

		// Intensity stays between 0.05 and 0.65.
		this.SunLight.intensity = Mathf.Clamp(this.solarAltitude, .2f, .8f) - .15f;
		this.SunLight.transform.eulerAngles = new Vector3(solarAltitudeInDegree, solarLongitudeInDegree, 0f);
	}
}
