using System;

namespace App.Jobs
{
	/// <summary>
	/// Marks a method that debug tools may call by hand.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class InvokerAttribute : Attribute
	{
	}
}
