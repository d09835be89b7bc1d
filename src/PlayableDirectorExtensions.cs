/*
 * Starts a PlayableDirector and returns a task that completes once it stops Playing.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.Playables;

public static class PlayableDirectorExtensions
{
    public static UniTask PlayAsync(this PlayableDirector self)
    {
        self.Play();
        return UniTask.WaitWhile(() => self.state == PlayState.Playing);
    }
}
