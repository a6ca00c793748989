/*
 * Names request methods; GET is 0, the default, and AUTO is 5.
 */
using UnityEngine;

#region IMetaWWW Derivative & Module
public enum IWWW2_HttpMethod { GET, POST, PUT, UPDATE, DELETE, AUTO }
#endregion
