using System;

namespace LanteTra.UI
{
	/// <summary>
	/// pixel and px share value 0, so either name compares equal and a switch cannot list both.
	/// </summary>
	public enum SUnit
	{
		pixel,
		px = pixel,
		percent,
		screenHeight,
		uv,
		auto,
		invalid
	}

	public enum SpriteSetMode
	{
		texture,
		/// <summary>
		/// textureOnly is an alias of texture, so the two compare equal; only textureAndSize
		/// differs.
		/// </summary>
		textureOnly = texture, //только текстура, без размера
		textureAndSize
	}

	public enum TextAlign
	{
		left,
		center,
		right
	}

	public enum TextVAlign
	{
		top,
		middle,
		bottom
	}

	public enum FontColorFilling
	{
		none,
		solid,
		verticalGradient
	}

	public enum FontRenderMode
	{
		destantionField,
		pixelCorrection
	}

	public enum LabelEffect
	{
		none,
		stroke,
		overGlow,
		dropShadow
	}

	public enum RMode_Blending
	{
		normal,
		additive
	}

	public enum RMode_Correction
	{
		disabled,
		saturation,
		alphaSmoothStep
	}

	public enum RMode_Mask
	{
		dissable,
		stensil,
		motion
	}

	public enum RMode_MeshColor
	{
		disabled,
		multiplay
	}

	public enum RMode_TintColor
	{
		multiplay,
		overlay
	}

	public enum RMode_VetrexProcess
	{
		disabled,
		morphMatrix,
		perspectiveMatrix
	}

	public enum ElementAlignH
	{
		left,
		center,
		right
	}

	public enum ElementAlignV
	{
		top,
		middle,
		bottom
	}

	public enum EPosition
	{
		absolute,
		calculatedLeft,
		calculatedTop
	}

	public enum CursorType
	{
		inherit,
		none,
		arrow,
		pointer,
		hand,
		text,
		move,
		rotate,
		getInfo,
		useItem,
		scrollUp,
		scrollDown,
		scrollLeft,
		scrollRight
	}

	public enum FingerState
	{
		inactive,
		touchBegin,
		touchMoving,
		touchStanding,
		touchEnded
	}

	/// <summary>
	/// Values are bit flags, so combinations are built with | and tested with masks.
	/// </summary>
	[Flags]
	public enum CashedObjectContent
	{
		none = 0,
		meshFilter = 1,
		meshRenderer = 2,
		mesh = 4,
		/// <summary>
		/// MeshObject is the three mesh bits together (value 7); prefab is not part of it.
		/// </summary>
		MeshObject = meshFilter | meshRenderer | mesh,
		prefab = 8
	}

	public enum CloudSincrinizationState
	{
		upToDate,
		updatingCloudData,
		waitConflictResolve
	}

	public enum DialogStateType
	{
		replica,
		exit
	}

	public enum NotificationButtonType
	{
		silver,
		gold
	}
}

/// <summary>
/// Типы событий GUI и гонки
/// </summary>
public enum EventType
{
	/// <summary>
	/// This enum is declared in the global namespace, outside LanteTra.UI.
	/// </summary>
	tap,
	fingerDown,
	fingerUp,
	fingerOver,
	fingerOut,
	fingerMove,
	fingerHover,
	fingerDragStart,
	rebuild,
	change,
	enter,
	textRenderingComplite,
	stateComplited
}
