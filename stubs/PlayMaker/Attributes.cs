// Stand-in for PlayMaker (HutongGames.PlayMaker): the attributes that describe actions and their fields to the editor.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Only six hints are declared here, while PlayMaker's UIHint has many more, so a hint's
	/// numeric value need not match PlayMaker's.
	/// </summary>
	public enum UIHint
	{
		None,
		Variable,
		ScriptComponent,
		FsmBool,
		FsmString,
		FsmVector2
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public string Category { get; private set; }

		public ActionCategoryAttribute(string category)
		{
			Category = category;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class TooltipAttribute : Attribute
	{
		public string Text { get; private set; }

		public TooltipAttribute(string text)
		{
			Text = text;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHint Hint { get; private set; }

		public UIHintAttribute(UIHint hint)
		{
			Hint = hint;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public Type[] Types { get; private set; }

		public CheckForComponentAttribute(params Type[] types)
		{
			Types = types;
		}
	}
}
