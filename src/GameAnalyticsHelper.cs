/*
 * Adds a "clientplatform" entry of "pc" to the given data, creating the dictionary when null;
 * Dictionary.Add throws if that key already exists.
 */
using System.Collections.Generic;


public class GameAnalyticsHelper
{
    public static void screenLoad(string screeeName, Dictionary<string, object> customData)
    {
        if (customData == null)
        {
            customData = new Dictionary<string, object>();
        }
        string platfrom = "pc";
        customData.Add("clientplatform", platfrom);
    }
}
