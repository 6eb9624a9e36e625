using System.Collections.Generic;

/// <summary>
/// Collection of request parameters.
/// </summary>
public class ParameterCollection : System.Collections.Generic.Dictionary<string, object>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ParameterCollection"/> class.
	/// </summary>
	public ParameterCollection()
	{
	}

	/// <summary>
	/// Add the specified key and value.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public new void Add(string key, object value)
	{
		// Wraps Dictionary.Add, so a repeated key throws instead of being overwritten.
		base.Add(key, value);
	}
}
