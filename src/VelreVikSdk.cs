using UnityEngine;

/// <summary>
/// Marks the official platform on the UI root (LoginViewMgr adds it); official login needs no SDK.
/// </summary>
public class VelreVikSdk : MonoBehaviour
{
}
