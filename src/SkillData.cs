/*
 * Holds a skill's ID, function name and text keys; the name and description are looked up through
 * Text.Get on each read.
 */
using UnityEngine;

public class SkillData
{
		
		private int _id;
		private string _functionName;
		private string _description;
		private string _skillName;
		

		
		/// <summary>
		/// Id is set through its property; the name and description keys have no setters after
		/// construction.
		/// </summary>
		public SkillData (int id, string functionName, string skillName, string description)
		{

				this.Id = id;
				_skillName = skillName;
				_functionName = functionName;
				_description = description;
				
				
		}

		public int Id {
				get { return _id;}
				set { _id = value;}
		}
		
		
		public string FunctionName {
				get { return _functionName;}
				set { _functionName = value;}
		}
		
		
		public string Description {
				get {
			return Text.Get(_description);
		}
		}

		public string Name {
				get {
					return Text.Get(_skillName);
				}
		}

}
