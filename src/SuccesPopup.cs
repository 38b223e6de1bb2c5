using UnityEngine;

/// <summary>
/// Has no members yet; achievement entries are driven through SuccesItem.
/// </summary>
public class SuccesPopup : MonoBehaviour
{
}
