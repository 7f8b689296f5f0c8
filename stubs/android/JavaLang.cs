// Stand-in for Java's java.lang base types as bound by Xamarin (Java.Lang.Object, Integer, Throwable, Exception) for the stand-in device.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		/// <summary>
		/// Disposing does nothing here, because Dispose(bool) is empty, unlike Xamarin's
		/// Java.Lang.Object, where disposing releases the handle to the Java object.
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
		public static implicit operator Object(int value) => new Integer(value);
		public static implicit operator Object(string value) => value == null ? null : new Wrapper(value);
	}

	// Boxed value; ToString shows the value (SelectedItem, GetItem of host adapters).
	public class Wrapper : Object
	{
		public readonly object Value;
		public Wrapper(object value) { Value = value; }
		public override string ToString() => Value?.ToString() ?? "";
		public override bool Equals(object o) => o is Wrapper w && Equals(Value, w.Value);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
	}

	public sealed class Integer : Wrapper, IConvertible
	{
		public Integer(int value) : base(value) { }
		TypeCode IConvertible.GetTypeCode() => TypeCode.Int32;
		IConvertible C => (int)Value;
		bool IConvertible.ToBoolean(IFormatProvider p) => C.ToBoolean(p);
		byte IConvertible.ToByte(IFormatProvider p) => C.ToByte(p);
		char IConvertible.ToChar(IFormatProvider p) => C.ToChar(p);
		DateTime IConvertible.ToDateTime(IFormatProvider p) => C.ToDateTime(p);
		decimal IConvertible.ToDecimal(IFormatProvider p) => C.ToDecimal(p);
		double IConvertible.ToDouble(IFormatProvider p) => C.ToDouble(p);
		short IConvertible.ToInt16(IFormatProvider p) => C.ToInt16(p);
		int IConvertible.ToInt32(IFormatProvider p) => (int)Value;
		long IConvertible.ToInt64(IFormatProvider p) => C.ToInt64(p);
		sbyte IConvertible.ToSByte(IFormatProvider p) => C.ToSByte(p);
		float IConvertible.ToSingle(IFormatProvider p) => C.ToSingle(p);
		string IConvertible.ToString(IFormatProvider p) => C.ToString(p);
		object IConvertible.ToType(Type t, IFormatProvider p) => C.ToType(t, p);
		ushort IConvertible.ToUInt16(IFormatProvider p) => C.ToUInt16(p);
		uint IConvertible.ToUInt32(IFormatProvider p) => C.ToUInt32(p);
		ulong IConvertible.ToUInt64(IFormatProvider p) => C.ToUInt64(p);
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
		public void PrintStackTrace() => Console.Error.WriteLine(ToString());
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
	}
}
