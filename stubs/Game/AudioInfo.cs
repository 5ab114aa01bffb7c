// Stand-in for the game's sound asset (a clip with its playback settings); nothing is played.
using UnityEngine;

public class AudioInfo : MonoBehaviour
{
}
