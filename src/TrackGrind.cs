/*
 * Stores one Spline reference as inspector data; it has no behavior.
 */
using UnityEngine;

public class TrackGrind : MonoBehaviour {

	public Spline splineToGoBackTo;
}
