/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class UnitEvolveDIsplayData : MonoBehaviour
{


}
