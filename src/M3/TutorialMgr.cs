/*
 * Runs one tutorial at a time as a sequence of steps, each backed by a TutorialStepBehaviour built
 * by reflection from the step's data. StartTutorial shows the tutorial window and enters step 0.
 * NextStep exits the current behaviour and enters the next one, or ends the tutorial after the
 * last step. UpdateBehaviour ticks the active behaviour and lets the S key skip it.
 */
using UnityEngine;
using System;

namespace M3
{
	public class TutorialMgr
	{
		private Tutorial	currentTutorial;
		private int			currentStepIdx;
		private TutorialStepBehaviour currentBehaviour;

		public Tutorial	GetCurrentTutorial()
		{
			return currentTutorial;
		}
		
		public bool		IsTutorialShowing()
		{
			return (currentTutorial != null);
		}

		public 	void	StartTutorial(string name)
		{
			Tutorial tutorial = TutorialConfig.GetTutorial(name);
			if( tutorial == null )
				return;
			
			currentTutorial = tutorial;
			Game.GetUIMgr().Show(currentTutorial.windowName);
			SetStep( 0 );
		}

		public void		EndTutorial()
		{
			// The window is hidden and the behaviour exited before the tutorial is cleared, after
			// which IsTutorialShowing returns false.
			Game.GetUIMgr().Hide(currentTutorial.windowName);
			
			if( currentBehaviour != null )
			{
				currentBehaviour.OnExit();
				currentBehaviour = null;
			}

			currentTutorial = null;
			Altitude.Game.Util.Log("<b><color={0}>Tutorial Ended</color></b>", LogColor.TutorialStep );
		}

		public bool		HasNextStep()
		{
			if(currentTutorial == null)
				return false;

			// With 3 steps, index 1 has a next step because 2 < 3; index 2 does not.
			return ( currentStepIdx + 1 < currentTutorial.steps.Count );
		}

		public void		NextStep()
		{
			if(currentTutorial == null)
				return;

			int nextStepIdx = currentStepIdx+1;
			
			if( nextStepIdx >= currentTutorial.steps.Count )
				EndTutorial();
			else
				SetStep( nextStepIdx );
		}

		internal void	UpdateBehaviour()
		{
			if(currentBehaviour != null)
			{
				currentBehaviour.OnUpdate();

				// The default OnSkip advances through NextStep.
				if( Input.GetKeyDown(KeyCode.S) )
					currentBehaviour.OnSkip();
			}
		}

		private void	SetStep( int stepIdx )
		{
			if(stepIdx >= currentTutorial.steps.Count)
				return;

			currentStepIdx = stepIdx;
			TutorialStep step = currentTutorial.steps[stepIdx];

			if( currentBehaviour != null )
			{
				currentBehaviour.OnExit();
				currentBehaviour = null;
			}


			TutorialStepBehaviour behaviour = CreateBehaviourFromStep( step );
			// If no behaviour is built, the index still moves on, but no behaviour is current
			// until the next SetStep.
			if( behaviour == null )
				return;
			behaviour.OnEnter();
			currentBehaviour = behaviour;

			Altitude.Game.Util.Log("<b><color={0}>Tutorial Step {1}:</color></b> {2} {3}", LogColor.TutorialStep, stepIdx+1, step.name , currentBehaviour );
		}

		private TutorialStepBehaviour	CreateBehaviourFromStep( TutorialStep tutorialStep )
		{
			string fullName = tutorialStep.behaviourTypeNameFull;
			Type behaviourType = Type.GetType(fullName);
			object behaviourObject = Activator.CreateInstance(behaviourType);
			System.Reflection.BindingFlags flags = 
				System.Reflection.BindingFlags.Instance | 
					System.Reflection.BindingFlags.Public |
					System.Reflection.BindingFlags.SetField;
			
			// Each property string is converted to its named type, parsing enums by name and using
			// Convert.ChangeType for the rest, and then assigned to the public field with the same
			// name.
			foreach(TutorialStep.BehaviourProperty prop in tutorialStep.properties)
			{
				Type propertyType = Type.GetType(prop.typeName);

				object value = null;
				if( propertyType.IsEnum )
				{
					value = Enum.Parse( propertyType, prop.value );
				}
				else
				{
					value = Convert.ChangeType(prop.value,propertyType);
				}

				behaviourType.InvokeMember(prop.name, flags, System.Type.DefaultBinder, behaviourObject, new object[] { value });
			}

			TutorialStepBehaviour tutorialBehaviour = behaviourObject as TutorialStepBehaviour;
			// The behaviour receives the tutorial so it can find scene objects under the
			// tutorial's root path.
			tutorialBehaviour.SetTutorial( currentTutorial );

			return tutorialBehaviour;
		}
	}
}
