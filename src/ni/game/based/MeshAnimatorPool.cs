/*
 * Pools mesh animators in stacks keyed by resource name so they can be reused instead of
 * recreated. Pushed animators are moved under a holder object that is set inactive, and put on the
 * Default layer. Popping from an empty stack builds a new animator through AnimatorRegistry. The
 * holder is attached to the game root only if one exists when the class is first used.
 */
namespace ni.game.based
{
	using animation;
	using animation.mesh;
	using utils.str;
	using UnityEngine;
	using System.Collections.Generic;
	using Alignments;
	using App.Jobs;

	public static class MeshAnimatorPool
	{
		private static readonly LookupMap<Str,Stack<MeshAnimator>> myMeshAnimatorPool;
		private static readonly BaseObject meshAnimatorsHolder;

		static MeshAnimatorPool()
		{
			myMeshAnimatorPool = new LookupMap<Str, Stack<MeshAnimator>>();
			
			meshAnimatorsHolder = BaseObject.createObject<BaseObject>(null, true);
			meshAnimatorsHolder.name = "MeshAnimatorsHolder";
			if (GameContext.RootObject() != null)
			{
				GameContext.AddRootChild(meshAnimatorsHolder);
			}
			meshAnimatorsHolder.setActive(false);
		}

		public static void pushMeshAnimator(Str resName, MeshAnimator meshAnimator)
		{
			// Dead animators and nameless ones are silently dropped instead of pooled.
			if (!meshAnimator.isAlive())
			{
				return;
			}

			if (Str.isNullOrEmpty(resName))
			{
				return;
			}

			meshAnimatorsHolder.addChild(meshAnimator, Vector3.zero, false);
			
			meshAnimator.gameObject.layer = LayerMask.NameToLayer("Default");

			getMeshAnimatorPool(resName).Push(meshAnimator);
		}

		public static MeshAnimator popMeshAnimator(Str resName, bool returnNull = false)
		{
			Stack<MeshAnimator> meshAnimatorPool = getMeshAnimatorPool(resName);

			if (meshAnimatorPool.Count == 0)
			{
				// With returnNull, a resource that cannot be created may give null rather than an
				// animator.
				return AnimatorRegistry.createFromResource(resName, false, returnNull) as MeshAnimator;
			}

			return meshAnimatorPool.Pop();
		}

		private static Stack<MeshAnimator> getMeshAnimatorPool(Str resName)
		{
			Stack<MeshAnimator> meshAnimatorPool = myMeshAnimatorPool.Get(resName);

			// A stack is created on the first lookup of a name, so pop and push never see a
			// missing entry.
			if (meshAnimatorPool == null)
			{
				meshAnimatorPool = new Stack<MeshAnimator>();

				myMeshAnimatorPool.Put(resName, meshAnimatorPool);
			}
			return meshAnimatorPool;
		}
	}
}
