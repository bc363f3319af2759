/*
 * Registers remote Addressables content catalogs through a single shared instance so that assets
 * can then be loaded by key. The parameterless Load fetches one fixed catalog and, only if that
 * succeeds, loads the "cholera" prefab and instantiates it when the load completes. The JSONObject
 * overload registers one catalog per array entry, awaiting each before the next. Both are async
 * void, so callers cannot await them.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AddressableDownloader
{
    public static readonly AddressableDownloader instance = new AddressableDownloader();
    private AddressableDownloader() { }

    public static AddressableDownloader Instance
    {
        get { return instance; }
    }

    public async void Load()
    {
        AsyncOperationHandle<IResourceLocator> catalogHandle = Addressables.LoadContentCatalogAsync("https://cdn.example/unity/StandaloneWindows/catalog_main.json");
        await catalogHandle.Task;
        Debug.Log("loaded catalogs");
        if (catalogHandle.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log("loading object");
            AsyncOperationHandle<GameObject> op = Addressables.LoadAssetAsync<GameObject>("cholera");
            // The instance is created in the completion callback, so it appears only once the load
            // has finished.
            op.Completed += (a1) => { GameObject.Instantiate(a1.Result); };
        }

    }

    public async void Load(JSONObject data)
    {
        string os = "StandaloneWindows64/";
        for (int i = 0; i < data.Count; i++)
        {
            // The platform folder sits between each entry's url and fileName; for example, url
            // "a/" and fileName "b.json" give "a/StandaloneWindows64/b.json".
            string url = data[i]["url"].str + os;
            AsyncOperationHandle<IResourceLocator> catalogHandle = Addressables.LoadContentCatalogAsync(url+data[i]["fileName"].str);
            await catalogHandle.Task;
        }
    }
}
