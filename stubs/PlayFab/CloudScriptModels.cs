// Stand-in for PlayFab (PlayFab.CloudScriptModels): MainMenu imports the namespace and uses nothing from it.
namespace PlayFab.CloudScriptModels
{
    public class ExecuteFunctionRequest
    {
    }
}
