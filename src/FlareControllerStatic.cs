using UnityEngine;

/// <summary>
/// Sets the flare brightness each frame as the product of three curve values.
/// </summary>
[RequireComponent(typeof(LensFlare))]
public class FlareControllerStatic : MonoBehaviour {

	//
	// компонент лэн флар
	//

	LensFlare flare ;
	//
	// кривая большой/0 от дистанции
	//
	public AnimationCurve rangeFallof;
	//
	// кривая большой/0 от вертикального угла обзора
	//
	public AnimationCurve angleFallofVertical;
	//
	// кривая большой/0 от горизонтального угла обзора
	//
	public AnimationCurve angleFallofHorizontal;
	//
	// динамичное позиционирование
	//
	public bool dinamycPosition;

	Vector3 position;

	Vector3 forward;
	Vector3 up;
	Vector3 right;

	Transform trans;
	
	// Use this for initialization
	void Start () 
	{
		//
		// извлекаем компонент
		//

		flare = GetComponent<LensFlare>();
		trans = transform;
		
		//
		// кэшируем на всякий случай.... оно естественно не надо...
		//
		position = trans.position;
		forward = trans.forward;
		up 		= trans.up;
		right 	= trans.right;

		//
		// иницализация мелких кривых
		//


		if (rangeFallof == null)
			rangeFallof = new AnimationCurve(new UnityEngine.Keyframe(0.0f,1.0f),new UnityEngine.Keyframe(20.0f,0.0f));

		// Like the range default (1 at distance 0, 0 at 20), the angle defaults peak at 0 and fall
		// to 0 at ±0.45; only null fields get these defaults.
		if (angleFallofVertical == null)
			angleFallofVertical = new AnimationCurve(new UnityEngine.Keyframe(-0.45f,0.0f),new UnityEngine.Keyframe(0.0f,1.0f),new UnityEngine.Keyframe(0.45f,0.0f));

		if (angleFallofHorizontal == null)
			angleFallofHorizontal = new AnimationCurve(new UnityEngine.Keyframe(-0.45f,0.0f),new UnityEngine.Keyframe(0.0f,1.0f),new UnityEngine.Keyframe(0.45f,0.0f));

	}
	
	// Update is called once per frame
	void Update () 
	{
		float relative;
		//
		// заполнение переменных
		//
		position = trans.position;

		Vector3 toCam= (LanteTra.UI.MainGameCamera.active.position - position) ;
		Vector3 toCamDir = toCam.normalized;

		relative = 1.0f;
		// Without dinamycPosition, the axes stay as they were cached in Start.
		if(dinamycPosition)
		{
			forward = trans.forward;
			up 		= trans.up;
			right 	= trans.right;
		}

		//
		// расчет больша/ноль - производится умножением на кривую
		//
		float horizontal;
		//горизонталь
		horizontal = Vector3.Dot(toCamDir,right);
		// When the camera is behind the flare, horizontal is mirrored past ±1. For example, 0.3
		// becomes 1.7, which lies beyond the default curve keys.
		if(Vector3.Dot(forward,toCam) < 0)
		{
			if(horizontal < 0)
				horizontal = -2-horizontal;
			else
				horizontal = 2-horizontal;

		}

		// The dot product of toCam with its own direction is the camera distance.
		relative *= rangeFallof.Evaluate(Vector3.Dot(toCam,toCamDir));
		relative *= angleFallofVertical.Evaluate(Vector3.Dot(toCamDir,up));
		relative *= angleFallofHorizontal.Evaluate(horizontal);

		flare.brightness = relative; 
	}
}
