/*
 * Adds an awaitable Animator.Play that starts a state, waits one Update, then checks every Update
 * until that state is current on the layer and its normalized time reaches 1.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

public static class AnimatorExtensions
{
    public static async UniTask PlayAsync(
        this Animator animator,
        string stateName,
        int layer = 0,
        float normalizedTime = 0,
        CancellationToken cancellationToken = default)
    {
        if (animator == null)
        {
            Debug.LogError("Animator is null.");
            return;
        }

        // 再生
        animator.Play(stateName, layer, normalizedTime);

        // 次フレーム進行
        await UniTask.Yield(PlayerLoopTiming.Update, cancellationToken);

		// 再生終了待機
		while (animator.GetCurrentAnimatorStateInfo(layer) is var stateInfo
			&& stateInfo.IsName(stateName) == false
			|| stateInfo.normalizedTime < 1f)
		{
			// Cancelling the token ends the wait with an OperationCanceledException thrown from
			// Yield.
			await UniTask.Yield(PlayerLoopTiming.Update, cancellationToken);
		}
    }
}
