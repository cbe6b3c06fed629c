// The engine's part of the start: the prefabs of the story finale (chapter 7, level 6), as the code
// reads them: "Enemies/Adam", the runner chased along the track, with AdamController and its
// animator (AdamController.cs), and "Prefabs/EndScenePrefab", the closing scene whose
// OutroConversation drives the characters' animators (OutroConversation.cs). Holds no game logic.
using UnityEngine;

public static class StoryFinale
{
    public static void Register()
    {
        Host.RegisterPrefab("Enemies/Adam", null, go =>
        {
            Host.AddPrefabComponent(go, typeof(Animator));
            Host.AddPrefabComponent(go, typeof(AdamController));
        });
        Host.RegisterPrefab("Prefabs/EndScenePrefab", null, go => Host.AddPrefabComponent(go, typeof(OutroConversation)));
    }
}
