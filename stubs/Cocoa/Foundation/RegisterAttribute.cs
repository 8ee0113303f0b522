// Stand-in for the macOS framework type Foundation.RegisterAttribute, headless: names a class for storyboards.
using System;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed partial class RegisterAttribute : Attribute
	{
		public RegisterAttribute ()
		{
		}

		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; set; }
	}
}
