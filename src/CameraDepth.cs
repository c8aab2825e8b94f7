/*
 * Holds a depth texture mode setting; this class applies nothing itself.
 */
using UnityEngine;

public class CameraDepth : MonoBehaviour
{
    public DepthTextureMode depthTextureMode = DepthTextureMode.None;
}
