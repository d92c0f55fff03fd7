/*
 * Holds the app's static settings: the API host chosen by the selected environment, the client
 * version and the app name. All values are fixed in code, and apiEnv is the only switch between
 * hosts.
 */
using UnityEngine;

public class AppConfig {
    private static string apiAppName = "laneracer";
    private static string apiAppBrand = "gamebrand";
    
    private enum ApiEnvironment { Local, Dev, Working, Staging, Prod }
    private static ApiEnvironment apiEnv = ApiEnvironment.Prod;
    private static string localBaseHost = "192.168.14.87:8419";

    /// <summary>
    /// Remote environments build the host from apiAppName. Local, and any value not matched, return
    /// localBaseHost.
    /// </summary>
    public static string ApiBaseHost {
        get {
            switch (apiEnv) {
                case ApiEnvironment.Local: return localBaseHost;
                case ApiEnvironment.Dev: return apiAppName + ".dev.qa.gamestudio.example";
                case ApiEnvironment.Working: return apiAppName + ".working.qa.gamestudio.example";
                case ApiEnvironment.Staging: return apiAppName + ".staging.qa.gamestudio.example";
                case ApiEnvironment.Prod: return apiAppName + "." + apiAppBrand + ".example";
                default: return localBaseHost;
            }
        }
    }

    private static string appName = "Speed Racing";

    private static string clientVersion = "1.2";    
    
    public static string ClientVersion {
        get { 
            return clientVersion; 
        }
    }

    /// <summary>
    /// On Android the API gets the version with a "g" suffix, so "1.2" is sent as "1.2g". Other
    /// platforms get clientVersion unchanged.
    /// </summary>
    public static string ClientVersionForApi {
        get { 
            return Application.platform == RuntimePlatform.Android ? clientVersion + "g" : clientVersion; 
        }
    }

    public static string AppName {
        get {
            return appName;
        }
    }
}
