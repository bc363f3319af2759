/*
 * Keeps a course button's name label and the Image component on its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class CourseButton : MonoBehaviour
{
    public Text courseNameText;
    public Image buttonImage;

    void Awake()
    {
        buttonImage = GetComponent<Image>();
    }
}
