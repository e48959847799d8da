using UnityEngine;
using System;

namespace M3
{
	/// <summary>
	/// Facebook settings loaded once from the Resources asset "FacebookConfig".
	/// </summary>
	public class FacebookConfig : ScriptableObject
	{
		static FacebookConfig instance = null;

		/// <summary>
		/// In the editor, go on without the Facebook login.
		/// </summary>
		public bool editorSkipsLogin;
		public FeedPost scorePost;
		public FeedPost highScorePost;

		public static FacebookConfig GetInstance()
		{
			if(null == instance)
			{
				instance = Resources.Load<FacebookConfig>("FacebookConfig");
			}
			return instance;
		}

		/// <summary>
		/// A feed post's fixed parts; description is a format string filled by the share screen.
		/// </summary>
		[Serializable]
		public class FeedPost
		{
			public string link;
			public string name;
			public string caption;
			public string picture;
			public string description;
		}
	}
}
