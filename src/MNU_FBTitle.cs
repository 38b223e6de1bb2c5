/*
 * Adds nothing to MNU_Common and inherits its indexed sound-effect playback unchanged.
 */
using UnityEngine;

public class MNU_FBTitle : MNU_Common 
{	
}
