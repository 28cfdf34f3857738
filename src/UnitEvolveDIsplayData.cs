using UnityEngine;
using EvbeDor;
using MiniJSON;
using UnityExtensions;
using GalnovoDataSchema;
using BH6PlayerDataSchema;
using BH6Constants;
using BH6Constants.Analytics;
using GalnovoAnalytics.Social;
using GalnovoAnalytics.Social.Action;
using EvbeDor.Analytics;
using EvbeDor.Analytics.Impressions;
using GalnovoData;
using GalnovoUtility;

/// <summary>
/// Declares no fields or methods, so attaching it adds no behaviour.
/// </summary>
public class UnitEvolveDIsplayData : MonoBehaviour
{


}
