using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

/// <summary>
/// Placeholder component with empty methods.
/// </summary>
public class ComponentsLoader: MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void Load(string[] componetKeys)
    {
        
    }

   
}
/// <summary>
/// UpdateState here only logs.
/// </summary>
public class TextBoxNetworkClient : NetworkClient
{
    public override void UpdateState()
    {
        Debug.Log("Udating state");
    }
}
