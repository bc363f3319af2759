/*
 * Opens the terms and privacy pages from prefabs under parent, creating each on first use and
 * re-activating the same instance later.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PrivayPolicyTC : MonoBehaviour, IPointerClickHandler
{
	TMPro.TMP_Text messageText;
    [SerializeField] Transform parent;
    [SerializeField] GameObject privacypolicyPrefab;
    [SerializeField] GameObject termsAndConditionsPrefab;
    GameObject privacypolicyObject;
    GameObject termsAndConditionsObject;
    
	// Start is called before the first frame update
	void Start()
    {
		messageText = GetComponent<TMPro.TMP_Text>();
    }
	
    public void OnPointerClick(PointerEventData eventData)
    {
      
    }

    public void OpenTermsAndConditions() {
        // Unity's null check is also true once the object has been destroyed, so a destroyed page
        // is instantiated again, while a hidden one is re-shown.
        if (termsAndConditionsObject == null)
        {
            termsAndConditionsObject = Instantiate(termsAndConditionsPrefab, parent);
        }
        else
        {
            termsAndConditionsObject.SetActive(true);
        }
    }
    public void OpenPrivacyPolicy() {
        if (privacypolicyObject == null)
        {
            privacypolicyObject = Instantiate(privacypolicyPrefab, parent);
        }
        else
        {
            privacypolicyObject.SetActive(true);
        }
	}
}
