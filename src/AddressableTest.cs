/*
 * A scene component that registers a remote Addressables catalog at Start and lets a UI button
 * load a prefab by the address typed into an input field. LoadModel reports a null result in the
 * status text. Otherwise it instantiates the prefab as a child of this object at the given local
 * position and rotation. An address resolves only once the catalog listing it has been registered.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AddressableTest : MonoBehaviour
{
    [SerializeField]
    TMP_InputField inputField;

    [SerializeField]
    TMP_Text statusText;
    void Start()
    {
        Load();
    }

    //같은 AddressableAssetGroup에 속한 json에 담긴 resource 주소들을 읽어옵니다.
    public async void Load()
    {
        AsyncOperationHandle<IResourceLocator> catalogHandle = Addressables.LoadContentCatalogAsync("https://cdn.example/unity/Android/catalog_main.json");
        await catalogHandle.Task;
        Debug.Log("loaded catalogs");
        // The locator is not kept; success is only logged.
        if (catalogHandle.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log("loading object");
        }

    }

    IEnumerator LoadModel(string url,Vector3 pos,Quaternion rot)
    {
        AsyncOperationHandle<GameObject> op = Addressables.LoadAssetAsync<GameObject>(url);
        // This yields one frame per pass until the handle finishes, so loading never blocks the
        // frame loop.
        while (!op.IsDone)
        {
            yield return null;
        }
        if (op.Result == null)
        {
            statusText.text = "Load failed";
            yield break;
        }
        // Passing transform as the parent makes pos and rot below local to this object.
        GameObject actor = GameObject.Instantiate(op.Result, transform);
        actor.transform.localPosition = pos;
        actor.transform.localRotation = rot;
    }
    public void LoadMyModel()
    {
        // Whatever text is in the input field is used as the address, and the model is placed at
        // the parent's origin with no rotation.
        StartCoroutine(LoadModel(inputField.text, new Vector3(0, 0, 0), Quaternion.identity));
    }
}
