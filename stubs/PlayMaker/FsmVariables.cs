// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables (FsmBool, FsmInt, FsmString, FsmVector2), FsmVariables and FsmOwnerDefault.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// A value an action field holds, or a name that refers to one of the FSM's variables: a field
	/// made with a name (UseVariable) is bound to the FSM's variable of that name when the FSM starts.
	/// </summary>
	public abstract class NamedVariable
	{
		public string Name { get; set; }
		public bool UseVariable { get; set; }

		protected NamedVariable()
		{
			Name = "";
		}

		protected NamedVariable(string name)
		{
			Name = name ?? "";
			UseVariable = !string.IsNullOrEmpty(name);
		}

		internal NamedVariable Copy()
		{
			return (NamedVariable)MemberwiseClone();
		}
	}

	public class FsmBool : NamedVariable
	{
		public bool Value { get; set; }

		public FsmBool() { }
		public FsmBool(string name) : base(name) { }

		public static implicit operator FsmBool(bool value)
		{
			return new FsmBool { Value = value };
		}
	}

	public class FsmInt : NamedVariable
	{
		public int Value { get; set; }

		public FsmInt() { }
		public FsmInt(string name) : base(name) { }

		public static implicit operator FsmInt(int value)
		{
			return new FsmInt { Value = value };
		}
	}

	public class FsmString : NamedVariable
	{
		private string value = "";

		public string Value {
			get { return value; }
			set { this.value = value ?? ""; }
		}

		public FsmString() { }
		public FsmString(string name) : base(name) { }

		public static implicit operator FsmString(string value)
		{
			return new FsmString { Value = value };
		}
	}

	public class FsmVector2 : NamedVariable
	{
		public Vector2 Value { get; set; }

		public FsmVector2() { }
		public FsmVector2(string name) : base(name) { }

		public static implicit operator FsmVector2(Vector2 value)
		{
			return new FsmVector2 { Value = value };
		}
	}

	/// <summary>The named variables of one FSM.</summary>
	public class FsmVariables
	{
		private readonly List<NamedVariable> variables = new List<NamedVariable>();

		public NamedVariable[] GetAllNamedVariables()
		{
			return variables.ToArray();
		}

		/// <summary>Adds a variable, replacing one of the same name.</summary>
		public void Add(NamedVariable variable)
		{
			if (string.IsNullOrEmpty(variable.Name))
				throw new ArgumentException("An FSM variable needs a name");
			variables.RemoveAll(v => v.Name == variable.Name);
			variables.Add(variable);
		}

		public NamedVariable GetVariable(string name)
		{
			return variables.Find(v => v.Name == name);
		}

		public FsmBool GetFsmBool(string name) { return GetVariable(name) as FsmBool; }
		public FsmInt GetFsmInt(string name) { return GetVariable(name) as FsmInt; }
		public FsmString GetFsmString(string name) { return GetVariable(name) as FsmString; }
		public FsmVector2 GetFsmVector2(string name) { return GetVariable(name) as FsmVector2; }
	}

	public enum OwnerDefaultOption
	{
		UseOwner,
		SpecifyGameObject
	}

	/// <summary>The FSM's own GameObject, or another one named here.</summary>
	public class FsmOwnerDefault
	{
		public OwnerDefaultOption OwnerOption { get; set; }
		public GameObject GameObject { get; set; }

		public FsmOwnerDefault() { }

		public FsmOwnerDefault(GameObject gameObject)
		{
			OwnerOption = OwnerDefaultOption.SpecifyGameObject;
			GameObject = gameObject;
		}

		internal FsmOwnerDefault Copy()
		{
			return (FsmOwnerDefault)MemberwiseClone();
		}
	}
}
