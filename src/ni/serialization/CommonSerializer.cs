/*
 * Provides a base that binds a game entity to its JSON form. createEntity must run first, because
 * every other member reads myEntity through its components. It attaches standard components, a
 * destroy policy and this serializer itself. serialize and unSerialize handle the decor flag and
 * the tags text. The dot methods read and write named positions kept in the entity's DotRegistry.
 * cloneEntity copies an entity by a JSON round trip through a fresh serializer of the same type.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Modifiers;
using ni.game.spots;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.serialization
{
	public abstract class CommonSerializer : ISerializable
	{
		private bool myIsDecor;

        public readonly static DestroyEntityPolicy _DestroyEntityPolicy = new DestroyEntityPolicy();

		public bool isDecor
		{
			get { return myIsDecor; }
			set { myIsDecor = value; }
		}

		protected Entity myEntity;

		/// <summary>
		/// Missing keys read back as false and empty, which matches what serialize leaves out.
		/// </summary>
		public virtual void unSerialize(JsonSerializer serializer)
		{
			myIsDecor = serializer.getBool("isDecor", false);
			var s = myEntity.GetComponent<TextHolder>(TextHolder.TypeIndex);
			s.text = serializer.getString("tags", string.Empty);
		}

		public virtual void serialize(JsonSerializer serializer)
		{
			if (myIsDecor)
			{
				serializer.add("isDecor", myIsDecor);
			}
			var s = myEntity.GetComponent<TextHolder>(TextHolder.TypeIndex);
			if (!string.IsNullOrEmpty(s.text))
			{
				serializer.add("tags", s.text);
			}
		}

		/// <summary>
		/// Returns the first dot in registry order whose data equals name. It returns null when
		/// there is no registry or no match.
		/// </summary>
		public Dot getFirstDotByName(Str name)
		{
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			if (cDots != null)
			{
				ComponentList<Dot> dots = cDots.GetDots();
				for (int i = 0; i < dots.GetCount(); i++)
				{
					var dot = dots.GetAt(i);
					if (dot.myData == name)
					{
						return dot;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Appends matches without clearing dotsResult.
		/// </summary>
		public void loadDotsByName(Str name, ActionList<Dot> dotsResult)
		{
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			if (cDots != null)
			{
				ComponentList<Dot> dots = cDots.GetDots();
				for (int i = 0; i < dots.GetCount(); i++)
				{
					var dot = dots.GetAt(i);
					if (dot.myData == name)
					{
						dotsResult.Add(dot);
					}
				}
			}
		}

		public void loadDotsByName(Str name, List<Dot> dotsResult)
		{
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			if (cDots != null)
			{
				ComponentList<Dot> dots = cDots.GetDots();
				for (int i = 0; i < dots.GetCount(); i++)
				{
					var dot = dots.GetAt(i);
					if (dot.myData == name)
					{
						dotsResult.Add(dot);
					}
				}
			}
		}

		/// <summary>
		/// Adds clones of the global dots for this object type, so edits to the entity's dots leave
		/// the shared ones unchanged.
		/// </summary>
		public void addGlobalDots()
		{
			Str myObjName = getObjectType();
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			var globalDots = DotRegistry.GetDotsByOwner(myObjName);
			if (globalDots != null)
			{
				for (var i = 0; i < globalDots.GetCount(); i++)
				{
					cDots.AddDot(globalDots.GetAt(i).clone());
				}
			}
		}

		/// <summary>
		/// Writes only dots that have no registered original or whose position differs from it. The
		/// "dots" key appears only once a dot needs writing, for example when at least one dot has
		/// moved.
		/// </summary>
		public virtual void serializeDots(JsonSerializer serializer)
		{
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			if (cDots != null && cDots.GetDots().GetCount() > 0)
			{
				JsonSerializer.Array dotsSerializer = null;
				for (int i = 0; i < cDots.GetDots().GetCount(); i++)
				{
					Dot dot = cDots.GetDots().GetAt(i);
					Dot origDot = DotRegistry.GetRegisteredDot(dot.myId);
					if (origDot != null && origDot.myPosition == dot.myPosition)
					{
						continue;
					}
					if (dotsSerializer == null)
					{
						dotsSerializer = serializer.addArray("dots", null);
					}
					JsonSerializer dotSerializer = dotsSerializer.addItem();
					dotSerializer.add("id", dot.myId);
					dotSerializer.add("data", dot.myData.String);
					dotSerializer.add("x", dot.myPosition.x);
					dotSerializer.add("y", dot.myPosition.y);
					dotSerializer.add("z", dot.myPosition.z);
					if (dot.myIsVisibleInEditor == false)
					{
						dotSerializer.add("isVisibleInEditor", dot.myIsVisibleInEditor);
					}
					if (dot.myIsLocalDot)
					{
						dotSerializer.add("localDot", true);
					}
				}
			}
		}

		/// <summary>
		/// Skips entries whose id is missing or negative. A dot already on the entity gets only its
		/// position. A dot found through GetLocalDot is first adopted with its data, this type as
		/// owner and its visibility, which defaults to true. An id unknown to both is ignored.
		/// </summary>
		public virtual void unSerializeDots(JsonSerializer serializer)
		{
			var cDots = myEntity.GetComponent<DotRegistry>(DotRegistry.TypeIndex);
			if (cDots != null)
			{
				Str objName = getObjectType();
				var dotsSerializer = serializer.getArray("dots");
				if (dotsSerializer != null)
				{
					for (int i = 0; i < dotsSerializer.size(); i++)
					{
						JsonSerializer dotSerializer = dotsSerializer.getItem(i);
						long id = dotSerializer.getLong("id", -1);
						if (id < 0)
						{
							continue;
						}
						Dot dot = cDots.FindDotById(id);
						if (dot == null)
						{
							dot = DotRegistry.GetLocalDot(id);
							if (dot != null)
							{
								dot.myData = dotSerializer.getStr("data");
								dot.myOwner = objName;
								dot.myIsVisibleInEditor = dotSerializer.getBool("isVisibleInEditor", true);
								cDots.AddDot(dot);
							}
						}
						if (dot == null)
						{
							continue;
						}
						float x = dotSerializer.getFloat("x", 0);
						float y = dotSerializer.getFloat("y", 0);
						float z = dotSerializer.getFloat("z", 0);
						dot.myPosition = new Vector3(x, y, z);
					}
				}
			}
		}

		/// <summary>
		/// A given entity is expected to carry a TransformComponent already, since
		/// DestroyEntityPolicy reads it. Storing this serializer in SerializerHolder is what
		/// cloneEntity relies on.
		/// </summary>
		public virtual Entity createEntity(Entity entity = null)
		{
			if (entity == null)
			{
				myEntity = GameContext.ParticlePool.CreateEntity();
				myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<TransformComponent>());
			}
			else
			{
				myEntity = entity;
			}
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<EntityNameIndex>());
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<TextHolder>());
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<EntityTagger>());
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<LayerComponent>());
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<WorkDataComponent>());
			myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<FlagHolder>());

			var dpComponent = myEntity.AddComponent<ToggleableEffect>(GameContext.ParticlePool.CreateComponent<ToggleableEffect>());
            dpComponent.effects.Add(_DestroyEntityPolicy);

			var soComponent = myEntity.AddComponent<SerializerHolder>(GameContext.ParticlePool.CreateComponent<SerializerHolder>());
			soComponent.serializer = this;

			return myEntity;
		}

		/// <summary>
		/// Copies only what serialize writes.
		/// </summary>
		public virtual EntityBase cloneEntity()
		{
			JsonSerializer serializer = new JsonSerializer();
			myEntity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex).serializer.serialize(serializer);
			EntityBase newEntity = create().createEntity(null);
			newEntity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex).serializer.unSerialize(serializer);

			return newEntity;
		}

		public abstract void setClickDelegate(Callback clickDelegate);

		/// <summary>
		/// Any exception during instantiation, such as a missing public parameterless constructor,
		/// gives null.
		/// </summary>
		public virtual CommonSerializer create()
		{
            try
            {
				return (CommonSerializer)Activator.CreateInstance(this.GetType());
            }
            catch(Exception)
            {
                return null;
            }
		}

		public Str getObjectType()
		{
            var m = myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
            return m.DefaultName;
		}

        public abstract string getInfo();
	}

    public class DestroyEntityPolicy : IEntityPolicy
    {
		/// <summary>
		/// Destroys the base object only while it is alive, so applying the policy a second time
		/// does nothing more.
		/// </summary>
		public override void apply(Entity entity)
		{
			var m = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (m != null)
			{
                m.descriptor.unbind(entity);
			}

			var m2 = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (m2.getBaseObject().isAlive())
            {
                m2.getBaseObject().destroy();
            }
          
		}
    }
}
