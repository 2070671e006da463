using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met as soon as a dynamite explodes (end of round) in the wagon at index intTargets[0]
	/// (0 = locomotive; missing or -1 = any wagon). Fails when evaluated if none has.
	/// </summary>
	public class ObjDynamiteExplodeInWagon : StoryObjective
	{
		private int m_WagonIndex;

		public ObjDynamiteExplodeInWagon(templates.Story.Objective def) : base(def)
		{
			m_WagonIndex = def.intTargets.Count > 0 ? def.intTargets[0] : -1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return Status == EObjectiveStatus.Success ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<int>(EventMessages.DynamiteExplodeEvent, OnDynamiteExplode);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<int>(EventMessages.DynamiteExplodeEvent, OnDynamiteExplode);
		}

		private void OnDynamiteExplode(int aWagonIndex)
		{
			if (m_WagonIndex == -1 || aWagonIndex == m_WagonIndex)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
