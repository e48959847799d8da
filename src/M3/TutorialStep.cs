using System;
using UnityEngine;

namespace M3
{
	[Serializable]
	public class TutorialStep
	{
		public string		name;
		public string		behaviourTypeName;
		public string		behaviourTypeNameFull;
		/// <summary>
		/// Each step gets a new GUID when created, so copies made later keep their own id apart
		/// from the original.
		/// </summary>
		public string		id = System.Guid.NewGuid().ToString();

		[Serializable]
		public class BehaviourProperty
		{
			public string	name;
			public string	value;
			public string	typeName;
		}

		public BehaviourProperty[]	properties = new BehaviourProperty[]{};
	}

	/// <summary>
	/// Base for tutorial step behaviours; overrides hook into enter, exit, per-frame update and
	/// skip.
	/// </summary>
	public class TutorialStepBehaviour
	{
		private Tutorial		tutorial;

		public virtual void	OnEnter(){}
		public virtual void	OnExit(){}
		public virtual void OnUpdate(){}

		public virtual void	OnSkip()
		{
			Game.GetTutorialMgr().NextStep();
		}
		public Tutorial		GetTutorial(){ return tutorial; }
		public void			SetTutorial( Tutorial value ){ tutorial = value; }

		// find a child, starting from the scene root (i.e. /Foo/Bar/Car will search in Car and all its children)
		protected GameObject	FindSceneObject( string path )
		{
			// Null or empty paths, a missing tutorial or a missing root all yield null rather than
			// throwing.
			if( path == null || path.Length == 0 )
				return null;

			if( tutorial == null )
				return null;

			GameObject tutorialRoot = GameObject.Find( tutorial.rootPath );
			if( null == tutorialRoot )
				return null;

			char[] separator = { '/' };

			// skip what's common between the tutorial's root and the path
			string[] tutorialParts = tutorial.rootPath.Split(separator);
			string[] pathParts = path.Split(separator);
			int commonParts = 0;
			int tutorialLen = tutorialParts.Length;
			int pathLen = pathParts.Length;
			// Counts the leading run of matching parts only.
			for( int i = 0 ; i < tutorialLen && i < pathLen ; ++i )
				if( tutorialParts[i] == pathParts[i] )
					commonParts++;
				else
					break;

			// search in the tutorial's root
			Transform parent = tutorialRoot.transform;
			// Walks the remaining path parts below the root; one missing child ends the walk and
			// returns null.
			for( ; parent != null && commonParts < pathLen ; ++commonParts)
			{
				string part = pathParts[commonParts];
				parent = parent.FindChild( part );
			}

			return (parent == null) ? null : parent.gameObject;
		}
	}
}
