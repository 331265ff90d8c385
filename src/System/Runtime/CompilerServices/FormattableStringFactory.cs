/*
 * Supplies FormattableStringFactory.Create, which interpolated strings assigned to
 * FormattableString or IFormattable are turned into calls to. It rejects null inputs and returns a
 * private FormattableString that holds the format and argument array and formats on request.
 */
namespace System.Runtime.CompilerServices
{

	public static class FormattableStringFactory
	{
		public static FormattableString Create(string format, params object[] arguments)
		{
			if (format == null)
				throw new ArgumentNullException("format");

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			return new ConcreteFormattableString(format, arguments);
		}

		/// <summary>
		/// Stores the caller's array itself, and GetArguments returns that same array, so later
		/// changes to it show up in the output.
		/// </summary>
		private sealed class ConcreteFormattableString : FormattableString
		{
			private readonly string _format;
			private readonly object[] _arguments;

			internal ConcreteFormattableString(string format, object[] arguments)
			{
				_format = format;
				_arguments = arguments;
			}

			public override string Format
			{
				get { return _format; }
			}

			public override object[] GetArguments()
			{
				return _arguments;
			}

			public override int ArgumentCount
			{
				get { return _arguments.Length; }
			}

			public override object GetArgument(int index)
			{
				// Out-of-range indexes throw IndexOutOfRangeException from the array.
				return _arguments[index];
			}

			public override string ToString(IFormatProvider formatProvider)
			{
				// Culture-specific formatting comes from the given provider.
				return string.Format(formatProvider, _format, _arguments);
			}
		}
	}

}
