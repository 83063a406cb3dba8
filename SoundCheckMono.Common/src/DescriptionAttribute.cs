/*
 * Custom attribute holding one description string, set when the attribute is applied.
 */
using System;

namespace SoundCheckMono.Common
{
	public class DescriptionAttribute : Attribute
	{
		public string Description { get; protected set; }
		public DescriptionAttribute(string description)
		{
			Description = description;
		}
	}
}
