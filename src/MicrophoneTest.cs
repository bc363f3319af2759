/*
 * Empty component; attaching it adds no behaviour to a GameObject.
 */
using UnityEngine;
using Dissonance;
using UnityEngine.UI;
using TMPro;

public class MicrophoneTest : MonoBehaviour
{
}
