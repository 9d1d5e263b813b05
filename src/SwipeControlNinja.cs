using System;
using UnityEngine;

public class SwipeControlNinja : MonoBehaviour
{
	public static SwipeControlNinja instance;

	public float PredkoscMinimalna = 16f;

	public float MnoznikPredkosci = 34f;

	public float MnoznikPrawoLewoStrzalu = 0.2f;

	private Vector3 dir = Vector3.zero;

	private bool button_down;

	private Vector3 prev_pos;

	private Vector3 finger_start;

	private Vector3 finger_end;

	private Vector3 Kierunek1;

	private float Sila;

	private GameObject pocisk;

	public PilkaNaBlacie KulkaNaBlacie;

	public GameObject Bullet;

	private float respawn_timer;

	private float timer;

	public AnimationCurve Converter;

	private Vector3 armata_orginal;

	private void Awake()
	{
		SwipeControlNinja.instance = this;
	}

	private void Start()
	{
		this.armata_orginal = base.gameObject.transform.position;
		this.KulkaNaBlacie.RespawnBall(1.5f);
	}

	private void Update()
	{
		if (CommonStatus.instance.block)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			mousePosition.x /= (float)Screen.width;
			mousePosition.y /= (float)Screen.height;
			if (mousePosition.y < 0.2f)
			{
				this.button_down = true;
				this.timer = Time.time;
			}
		}
		if (Input.GetMouseButton(0) && this.button_down)
		{
			Vector3 mousePosition2 = Input.mousePosition;
			mousePosition2.x /= (float)Screen.width;
			mousePosition2.y /= (float)Screen.height;
			RaycastHit raycastHit = default(RaycastHit);
			if (base.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit, 10f))
			{
				this.KulkaNaBlacie.Move(raycastHit.point);
				Vector3 position = this.armata_orginal;
				position.x = raycastHit.point.x;
				base.transform.position = position;
				this.finger_start = mousePosition2;
				mousePosition2.y = -0.4f;
				this.timer = Time.time;
			}
			this.finger_end = mousePosition2;
		}
		if (Input.GetMouseButtonUp(0) && this.button_down)
		{
			this.button_down = false;
			Vector3 mousePosition3 = Input.mousePosition;
			mousePosition3.y /= (float)Screen.height;
			if (mousePosition3.y > 0.2f)
			{
				this.Sila = 0f;
				this.Kierunek1 = this.finger_start - this.finger_end;
				this.Sila = Vector3.Distance(this.finger_start, this.finger_end);
				float num = mousePosition3.y - 0.2f;
				this.Sila = Time.time - this.timer;
				this.Sila = 1f - (Mathf.Clamp(this.Sila, 0.2f, 1.2f) - 0.2f) / 1f;
				float num2 = (base.transform.position.x - this.armata_orginal.x) * 0.09f;
				this.dir.x = num2 - this.Kierunek1.x * this.MnoznikPrawoLewoStrzalu;
				this.dir.y = 0f;
				this.dir.z = 1f;
				this.dir.Normalize();
				float num3 = this.Sila * this.MnoznikPredkosci + this.PredkoscMinimalna;
				num3 = Mathf.Clamp(num3, this.PredkoscMinimalna, 200f);
				float num4 = 0f;
				num -= 0.1f;
				num4 = this.Converter.Evaluate(num3);
				num4 += Mathf.Clamp(num, 0f, 0.8f) / 0.8f * 13.5f;
				this.dir = Quaternion.AngleAxis(-num4, new Vector3(1f, 0f, 0f)) * this.dir;
				this.dir *= num3;
				this.pocisk = (GameObject.Instantiate(this.Bullet) as GameObject);
				this.pocisk.SetActiveRecursively(true);
				this.pocisk.rigidbody.velocity = this.dir;
				this.pocisk.transform.position = base.transform.position;
				this.KulkaNaBlacie.RespawnBall(0f);
			}
		}
	}
}
