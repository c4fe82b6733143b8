	/*
	 * Tween helpers that call runFunc once per frame with a value lerped from min to max over
	 * duration, then call it once more with exactly max. Run_c is a coroutine that also invokes
	 * OnCompleted. Run is async void, so callers cannot await it. Run_ returns a Task that
	 * JackpotAnimController awaits. If duration is zero or less, the loop is skipped and only the
	 * final max call happens.
	 */
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using UnityEngine;

	public class SprintTask : MonoBehaviour
	{
		public delegate void RunTemplate(float val);

		public static IEnumerator Run_c(float min, float max, float duration, RunTemplate runFunc, System.Action OnCompleted)
		{
			float time = 0;
			while (time < duration)
			{
				runFunc(Mathf.Lerp(min, max, time / duration));
				time += Time.deltaTime;
				yield return null;
			}

			runFunc(Mathf.Lerp(min, max, 1));
			OnCompleted();
		}

		public static async void Run(float min, float max, float duration, RunTemplate runFunc)
		{
			float time = 0;
			while (time < duration)
			{
				runFunc(Mathf.Lerp(min, max, time / duration));
				time += Time.deltaTime;
				await Task.Yield();
			}

			runFunc(Mathf.Lerp(min, max, 1));
		}

		public static async Task Run_(float min, float max, float duration, RunTemplate runFunc)
		{
			float time = 0;
			while (time < duration)
			{
				runFunc(Mathf.Lerp(min, max, time / duration));
				time += Time.deltaTime;
				await Task.Yield();
			}

			runFunc(Mathf.Lerp(min, max, 1));
		}
	}
