// Stand-in for JsonFx (JsonFx.Json): the member rules JsonFx follows, given to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	/// <summary>
	/// JsonFx reads and writes public instance fields and public properties that can be both read
	/// and written (anonymous types: read-only ones too); enums are written by name.
	/// </summary>
	internal class JsonFxContract : DefaultContractResolver
	{
		private static readonly JsonFxContract instance = new JsonFxContract();

		public static JsonSerializerSettings Settings(bool prettyPrint)
		{
			var settings = new JsonSerializerSettings {
				ContractResolver = instance,
				Formatting = prettyPrint ? Formatting.Indented : Formatting.None,
				MissingMemberHandling = MissingMemberHandling.Ignore,
				NullValueHandling = NullValueHandling.Include,
				ReferenceLoopHandling = ReferenceLoopHandling.Error,
			};
			settings.Converters.Add(new StringEnumConverter());
			return settings;
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			bool anonymous = objectType.IsDefined(typeof(CompilerGeneratedAttribute), false);
			var members = new List<MemberInfo>();
			foreach (var field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				members.Add(field);
			foreach (var property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null)
					continue;
				if (property.GetSetMethod() == null && !anonymous)
					continue;
				members.Add(property);
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			var property = base.CreateProperty(member, memberSerialization);
			property.Writable = !(member is PropertyInfo p) || p.GetSetMethod() != null;
			return property;
		}
	}
}
