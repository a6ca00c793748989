// Stand-in for JsonFx (JsonFx.Json): JsonWriter and JsonWriterSettings, writing objects as JSON text; hands on to Newtonsoft.Json.
using System;
using System.IO;
using System.Text;

namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		public bool PrettyPrint;
		/// <summary>The indent of one level when PrettyPrint is set (JsonFx indents with a tab).</summary>
		public string Tab = "\t";
		public string NewLine = Environment.NewLine;
	}

	public class JsonWriter : IDisposable
	{
		private readonly JsonWriterSettings settings;

		public TextWriter TextWriter { get; private set; }

		public JsonWriter(TextWriter output) : this(output, new JsonWriterSettings()) { }

		public JsonWriter(TextWriter output, JsonWriterSettings settings)
		{
			TextWriter = output;
			this.settings = settings ?? new JsonWriterSettings();
		}

		public void Write(object value)
		{
			var serializer = Newtonsoft.Json.JsonSerializer.Create(JsonFxContract.Settings(settings.PrettyPrint));
			using (var writer = new Newtonsoft.Json.JsonTextWriter(new NewLineWriter(TextWriter, settings.NewLine))) {
				writer.CloseOutput = false;
				if (settings.PrettyPrint && !string.IsNullOrEmpty(settings.Tab)) {
					writer.IndentChar = settings.Tab[0];
					writer.Indentation = settings.Tab.Length;
				}
				serializer.Serialize(writer, value);
			}
		}

		public static string Serialize(object value)
		{
			var output = new StringWriter();
			new JsonWriter(output).Write(value);
			return output.ToString();
		}

		public void Dispose()
		{
			TextWriter.Flush();
		}

		/// <summary>Passes text on, writing the settings' line break for each one Newtonsoft writes.</summary>
		private class NewLineWriter : TextWriter
		{
			private readonly TextWriter inner;
			private readonly string newLine;

			public NewLineWriter(TextWriter inner, string newLine)
			{
				this.inner = inner;
				this.newLine = newLine;
				CoreNewLine = "\n".ToCharArray();
			}

			public override Encoding Encoding { get { return inner.Encoding; } }

			public override void Write(char value)
			{
				if (value == '\r')
					return;
				if (value == '\n')
					inner.Write(newLine);
				else
					inner.Write(value);
			}

			public override void Flush()
			{
				inner.Flush();
			}
		}
	}
}
