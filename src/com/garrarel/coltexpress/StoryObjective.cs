/*
 * Abstract base for story objectives. It is built from a template definition and holds the
 * localized texts, status and flags, and it drives a lifecycle that subclasses hook into. Activate
 * subscribes once to the game logic's action, step and round events and to the subclass's own
 * events, builds markers, and may evaluate straight away; Deactivate undoes the subscriptions and
 * markers. Subclasses set Status and call RaisedOnObjectiveCompleted to notify OnCompleted
 * listeners. For inverted objectives, InvertStatus swaps Success and Failed during evaluation and
 * notification.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public  abstract class StoryObjective
	{
		public event System.Action<EObjectiveStatus, StoryObjective> OnCompleted;
		
		public EStoryObjective ID { 
			get; 
			private set;
		}

		public string Description {
			get;
			set;
		}

		public string FailedText
		{
			get;
			set;
		}

		/// <summary>
		/// True from the event registration in Activate until the unregistration in Deactivate.
		/// </summary>
		public bool IsActive
		{
			get {
				return m_hasRegisterToEvent;
			}
		}

		public bool IsInvert
		{
			get;
            set;
		}

		public bool SucceedByDefault
		{
			get;
			set;
		}

		public int GroupIndex
		{
			get;
			set;
		}

		public bool IsCompleted
		{
			get
			{
				return Status == EObjectiveStatus.Success;
			}
		}

		public EObjectiveStatus Status
        {
            get;
            protected set;
        }

		public List<com.garrarel.coltexpress.templates.Story.Objective> NextObjectives { get; private set; }
		public bool EvaluateOnActivation { get; private set; }
		protected ObjectiveMarker m_ObjectiveMarker;

		/// <summary>
		/// Guards registration so that repeated Activate or Deactivate calls don't add or remove
		/// handlers twice.
		/// </summary>
		bool m_hasRegisterToEvent;

        /// <summary>
        /// Marker collections for subclasses. They start empty, so RemoveObjectiveMarkers can
        /// iterate them even if setup built nothing.
        /// </summary>
        protected List<ObjectiveMarker> m_ObjectiveMarkers = new List<ObjectiveMarker>();
        protected Dictionary<BaseController, ObjectiveMarker> m_ObjectiveMarkersDic = new Dictionary<BaseController, ObjectiveMarker>();

		public StoryObjective (com.garrarel.coltexpress.templates.Story.Objective def)
		{
			ID = (EStoryObjective)def.objectiveType;
			Status = EObjectiveStatus.Incomplete;
			FailedText = LocalizationUtil.LocalizeString(MonoSingleton<Game>.Instance.Logic.CurrentStoryLocalizationSection, def.failedTextID);
			Description = LocalizationUtil.LocalizeString(MonoSingleton<Game>.Instance.Logic.CurrentStoryLocalizationSection, def.descriptionID);

			m_hasRegisterToEvent = false;
			IsInvert = def.inverse;
			SucceedByDefault = def.succeedByDefault;
			GroupIndex = def.groupIndex;
			// Succeed-by-default objectives start as Success before any evaluation.
			if(SucceedByDefault)
			{
				Status = EObjectiveStatus.Success;
			}
			EvaluateOnActivation = def.evaluateOnActivation;
			NextObjectives = def.nextObjectives;
		}

		public void AutoCompleteWithSuccess()
		{
			// The successor definitions are changed in place, so they will not evaluate on
			// activation.
			int count = NextObjectives.Count;
			for(int i = 0; i < count; i++)
			{
				NextObjectives[i].evaluateOnActivation = false;
			}
			Status = EObjectiveStatus.Success;
			if(IsInvert)
			{
				InvertStatus();
			}
			RaisedOnObjectiveCompleted();
		}

		public void AutoFail()
		{
			Status = EObjectiveStatus.Failed;
			if(IsInvert)
			{
				InvertStatus();
			}
			RaisedOnObjectiveCompleted();
		}

		public void Activate()
		{
			TryRegisterEvent();
			SetupObjectiveMarkers();
			// Immediate evaluation raises completion even when the result is Incomplete.
			if(EvaluateOnActivation)
			{
				Status = EvaluateForCompletion();
				RaisedOnObjectiveCompleted();
			}
		}

		public void Deactivate()
		{
			TryUnregisterEvent();
			RemoveObjectiveMarkers();
		}

		protected virtual void SetupObjectiveMarkers()
        {

        }

		protected virtual void RemoveObjectiveMarkers()
		{

		}

		protected abstract EObjectiveStatus EvaluateForCompletion ();

		/// <summary>
		/// Unlike Activate, this applies inversion directly and raises no event.
		/// </summary>
		public EObjectiveStatus EvaluateObjectiveStatus()
		{
			Status = EvaluateForCompletion();
			if(IsInvert)
			{
				InvertStatus();
			}
			return Status;
		}

        public virtual int GetMaxWoundCount()
        {
            return 0;
        }

        public virtual int GetWoundCount()
        {
            return 0;
        }

        private void TryRegisterEvent()
		{
			if (!m_hasRegisterToEvent) {
				m_hasRegisterToEvent = true;
				RegisterToEvents();
			}
		}

		private void TryUnregisterEvent()
		{
			if(m_hasRegisterToEvent)
			{
				UnregisterFromEvents();
				m_hasRegisterToEvent = false;
			}
		}

		private void RegisterToEvents()
		{
			MonoSingleton<Game>.Instance.Logic.ActionCompleted += OnActionCompleted;
			MonoSingleton<Game>.Instance.Logic.OnStepChanged += OnStepChanged;
			MonoSingleton<Game>.Instance.Logic.RoundStarted += OnRoundBegin;
			RegisterEvents();
		}

		protected virtual void RegisterEvents()
		{ }

		private void UnregisterFromEvents()
        {
			// When Logic is null, only the subclass's own events are removed.
			if (MonoSingleton<Game>.Instance.Logic != null)
            {
				MonoSingleton<Game>.Instance.Logic.ActionCompleted -= OnActionCompleted;
				MonoSingleton<Game>.Instance.Logic.OnStepChanged -= OnStepChanged;
				MonoSingleton<Game>.Instance.Logic.RoundStarted -= OnRoundBegin;
            }
			UnregisterEvents();
		}

		protected virtual void UnregisterEvents()
		{ }

		protected virtual void OnActionCompleted(ActionData data)
		{ }

		protected virtual void OnStepChanged(ERoundStepType stepType)
		{ }

		protected virtual void OnRoundBegin(Round round)
		{ }

		protected void RaisedOnObjectiveCompleted()
		{
			// With no listener, nothing is sent and Status is not flipped. Otherwise the inversion
			// changes Status itself, so listeners and later readers see the swapped value.
			if(OnCompleted != null)
			{
				if(IsInvert)
				{
					InvertStatus();
				}
				OnCompleted(Status, this);
			}
		}

		private void InvertStatus()
		{
			// Only Success and Failed swap; Incomplete and any other value stay as they are.
			switch(Status)
			{
			case EObjectiveStatus.Failed:
				Status = EObjectiveStatus.Success;
				break;
			case EObjectiveStatus.Success:
				Status = EObjectiveStatus.Failed;
				break;
			}
		}
	}
}
