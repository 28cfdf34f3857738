// The base of every service: a component on the Service object, one per type.
using UnityEngine;

namespace EvbeDor
{
    /// <summary>
    /// Service.Add&lt;T&gt; puts the service on the persistent Service GameObject and Service.Get&lt;T&gt;
    /// hands out that one instance, so a service never creates itself: get it through Service.
    /// </summary>
    public class CSingleton : MonoBehaviour
    {
    }
}
