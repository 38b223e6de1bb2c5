/*
 * Component with no fields or behaviour of its own.
 */
using UnityEngine;

using Soldat;

public class FacebookBuyPopup : MonoBehaviour
{
}
