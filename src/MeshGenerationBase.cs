/*
 * A mesh modifier that also tracks a set of active modifier instances; ResetModifiers runs the
 * base reset and then replaces that set with an empty one.
 */
using Mapbox.Unity.MeshGeneration.Factories;
using UnityEngine;
using System.Collections.Generic;
using Mapbox.Unity.MeshGeneration.Modifiers;
using Mapbox.Unity.MeshGeneration.Data;
using Mapbox.Unity.Map;

public class MeshGenerationBase : MeshModifier, IMeshGeneratorModifier
{
	private HashSet<ModifierInstance> _activeModifiers;

	public HashSet<ModifierInstance> ActiveModifiers
	{
		get { return _activeModifiers; }
		set { _activeModifiers = value; }
	}

	public override void ResetModifiers()
	{
		base.ResetModifiers();
		ActiveModifiers = new HashSet<ModifierInstance>();
	}
}
