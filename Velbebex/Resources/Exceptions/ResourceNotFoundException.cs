/*
 * Thrown when no resource manager has the id; the exception keeps that id.
 */
using System;

namespace Velbebex.Resources.Exceptions
{
	public class ResourceNotFoundException : Exception
	{
		public ResourceNotFoundException(string id)
			: base($"Resource '{id}' was not found.")
		{
			Id = id;
		}

		public string Id { get; }
	}
}
