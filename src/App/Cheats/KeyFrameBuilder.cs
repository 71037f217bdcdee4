/*
 * Builds animation key frames from the current state of a live entity and attaches them to
 * sequences. CreateKeyFrame allocates a frame, and FillKeyFrame writes into it the entity's mesh
 * animator sequence and camera, its transform, its colour adjustments, and play/stop and
 * visibility commands. AddKeyFrameToSequence stores a finished frame, descending into the
 * sequence's cameras when it has any. SetKeyFrameVisibility later rewrites the visibility command
 * of a frame that already exists.
 */
using Alignments;
using App.Editor.Events;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Control = App.Cheats.CheatCommands;


namespace App.Cheats
{
	public static class KeyFrameBuilder
	{
		/// <summary>
		/// When myCameras is set, the frame goes recursively into every non-null camera entry and
		/// not into the sequence itself. Only a sequence without cameras stores the frame in its
		/// own myKeyFrames.
		/// </summary>
		public static void AddKeyFrameToSequence( ni.animation.mesh.KeyFrame keyFrame, ni.animation.mesh.Sequence sequence )
		{
			if ( sequence.myCameras != null )
			{
				for ( var i = 0; i < sequence.myCameras.GetCount(); i++ )
				{
					if ( sequence.myCameras.GetAt( i ) != null )
					{
						AddKeyFrameToSequence( keyFrame, sequence.myCameras.GetAt( i ) );
					}
				}
			}
			else
			{
				if ( sequence.myKeyFrames == null )
				{
					// The list is created lazily with capacity 8 when the first frame is added.
					sequence.myKeyFrames = new ActionList<KeyFrame>( 8 );
				}
				sequence.myKeyFrames.Add( keyFrame );
			}
		}
		
		/// <summary>
		/// Overwrites the frame's fields and returns the same frame. The entity must have a
		/// MeshAnimationState and a TransformComponent, because both are used without a null check.
		/// </summary>
		public static KeyFrame FillKeyFrame( KeyFrame keyFrame, Str partName, EntityBase entity, int frame = 0 )
		{
			var animationState = entity.GetComponent<MeshAnimationState>( MeshAnimationState.TypeIndex );
			var myAnimator = animationState.meshAnimator;
			keyFrame.myPartName = partName;
			keyFrame.myFrame = frame;
			keyFrame.mySequence = myAnimator.getCurrentSequenceName();
			keyFrame.myCamera = myAnimator.getCameraIndex();
			keyFrame.myPart = myAnimator;
			var transformComponent = entity.GetComponent<TransformComponent>( TransformComponent.TypeIndex );
			var transformPart = new KeyParameter.TransformParameter();
			transformPart.X = transformComponent.x;
			transformPart.Y = transformComponent.y;
			transformPart.Z = transformComponent.z;
			transformPart.ScaleX = transformComponent.getScaleX();
			transformPart.ScaleY = transformComponent.getScaleY();
			transformPart.Angle = transformComponent.getZAngle();
			transformPart.XZAngle = transformComponent.getXZAngle();
			keyFrame.addTweenParameters( transformPart );
			var hsba = myAnimator.rendererHolder.getHSBA();
			var rgbt = myAnimator.rendererHolder.getRGBT();
			var colorParameters = new KeyParameter.ColorParameter();
			colorParameters.Hue = hsba.x;
			// Saturation and brightness are scaled by 100, so 0.5 from getHSBA is stored as 50.
			// Hue, alpha and the RGBT tint values are copied unchanged.
			colorParameters.Saturation = hsba.y * 100f;
			colorParameters.Brightness = hsba.z * 100f;
			colorParameters.Alpha = hsba.w;
			colorParameters.RedTint = rgbt.x;
			colorParameters.GreenTint = rgbt.y;
			colorParameters.BlueTint = rgbt.z;
			colorParameters.Tint = rgbt.w;
			keyFrame.addTweenParameters( colorParameters );
			// Replacing the list drops any commands the frame held before.
			keyFrame.myCommands = new ActionList<KeyFrameCommand>( 8 );
			var stopHandler = entity.GetComponent<StopHandlerComponent>( StopHandlerComponent.TypeId );
			// A play or stop command is recorded only when the entity has a stop handler. A
			// visibility command is always added below, so a filled frame holds exactly one
			// VisibleCommand.
			if ( stopHandler != null )
			{
				if ( stopHandler.IsRunning() )
				{
					keyFrame.myCommands.Add( new PlayCommand() );
				}
				else
				{
					keyFrame.myCommands.Add( new StopCommand() );
				}
			}
			if ( myAnimator.Visible )
			{
				keyFrame.myCommands.Add( new VisibleCommand( true ) );
			}
			else
			{
				keyFrame.myCommands.Add( new VisibleCommand( false ) );
			}
			return keyFrame;
		}


	
		public static KeyFrame CreateKeyFrame( Str partName, EntityBase entity, int frame = 0 )
		{
			var keyFrame = new KeyFrame();
			return FillKeyFrame( keyFrame, partName, entity, frame );
		}
	
		/// <summary>
		/// Only a command whose exact runtime type is VisibleCommand is matched, and only the first
		/// one is removed. The new command is then appended, so it ends up last in the list. If no
		/// match is found, a command is still added. myCommands must already exist, as it does
		/// after FillKeyFrame.
		/// </summary>
		public static void SetKeyFrameVisibility( KeyFrame keyFrame, bool visible )
		{
			for ( var i = 0; i < keyFrame.myCommands.GetCount(); i++ )
			{
				if ( keyFrame.myCommands.GetAt( i ).GetType() == typeof( VisibleCommand ) )
				{
					keyFrame.myCommands.RemoveAt( i );
					break;
				}
			}
			if ( visible )
			{
				keyFrame.myCommands.Add( new VisibleCommand( true ) );
			}
			else
			{
				keyFrame.myCommands.Add( new VisibleCommand( false ) );
			}
		}
	}
}
