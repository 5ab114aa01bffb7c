/*
 * Short-lived floating effects: each event holds a type, a world position, a scale and a timer.
 * UpdateEvent advances the timer each frame and reports whether the event is still alive, and
 * RenderInstance draws it only while the timer is positive. Drawing fills
 * NotificationManager.BufferedItem records and appends them to that manager's m_bufferedItems
 * list, with position and scale packed into one Vector4 and alpha in m_params.y. The region index
 * picks the slot: removal events use per-problem slots in banks at 0, 51 or 102, and the other
 * types use 153 plus their enum value.
 */
using ColossalFramework;
using ColossalFramework.Globalization;
using System;
using UnityEngine;

public struct NotificationEvent {
	/// <summary>
	/// This must equal the number of Type values, which run from 0 to 27.
	/// </summary>
	public const Int32 TypeCount = 28;

	private NotificationEvent.Type m_type;
	private Notification.Problem m_problems;
	private Vector3 m_position;
	private Single m_scale;
	private Single m_timer;

	public NotificationEvent(NotificationEvent.Type type, Vector3 position, Single scale) {
		this.m_type = type;
		this.m_problems = Notification.Problem.None;
		this.m_position = position;
		this.m_scale = scale;
		this.m_timer = 0.0f;
	}

	/// <summary>
	/// A delay starts the timer negative, so nothing is drawn until deltaTime carries it past zero;
	/// with delay 1 a normal event lives 3 seconds and is drawn for the last 2.
	/// </summary>
	public NotificationEvent(NotificationEvent.Type type, Vector3 position, Single scale, Single delay) {
		this.m_type = type;
		this.m_problems = Notification.Problem.None;
		this.m_position = position;
		this.m_scale = scale;
		this.m_timer = -delay;
	}

	public NotificationEvent(NotificationEvent.Type type, Notification.Problem notifications, Vector3 position, Single scale) {
		this.m_type = type;
		this.m_problems = notifications;
		this.m_position = position;
		this.m_scale = scale;
		this.m_timer = 0.0f;
	}

	/// <summary>
	/// Removal events live until the timer reaches 0.5 and all others until 2.0.
	/// </summary>
	public Boolean UpdateEvent(Single deltaTime) {
		this.m_timer += deltaTime;
		if (this.m_type == NotificationEvent.Type.NotificationRemoval) {
			return this.m_timer < 0.5f;
		}
		return this.m_timer < 2.0f;
	}

	public void RenderInstance(RenderManager.CameraInfo cameraInfo) {
		if (this.m_timer > 0.0f) {
			switch (this.m_type) {
				case Type.NotificationRemoval: {
					// Over its half-second life alpha falls from 1 to 0 while scale doubles and
					// the icon rises 2.5 units; at timer 0.25, alpha is 0.5, scale 1.5x and the
					// rise is 1.25.
					Single alpha = 1f - this.m_timer * 2f;
					Single scale = this.m_scale * (1f + this.m_timer * 2f);
					Vector3 position = this.m_position;
					position.y += this.m_timer * 5f;
					NotificationManager.BufferedItem bufferedItem = default(NotificationManager.BufferedItem);
					bufferedItem.m_position = new Vector4(position.x, position.y, position.z, scale);
					bufferedItem.m_params = new Vector4(0f, alpha, 0f, 0f);
					bufferedItem.m_distanceSqr = Vector3.SqrMagnitude(position - cameraInfo.m_position);
					bufferedItem.m_regionIndex = 0;
					// Fatal takes precedence over Major, and the base offset selects one of three
					// 51-slot banks.
					if ((this.m_problems & Notification.Problem.FatalProblem) != Notification.Problem.None) {
						bufferedItem.m_regionIndex = 102;
					} else if ((this.m_problems & Notification.Problem.MajorProblem) != Notification.Problem.None) {
						bufferedItem.m_regionIndex = 51;
					}
					NotificationManager notificationManager = Singleton<NotificationManager>.instance;
					Int32 regionBase = bufferedItem.m_regionIndex;
					// One item is queued per set bit among the low 51 problem bits, each with the
					// same position and alpha but its own slot in the chosen bank.
					for (Int32 i = 0; i < 51; i++) {
						if ((this.m_problems & (Notification.Problem)(1L << i)) != Notification.Problem.None) {
							bufferedItem.m_regionIndex = regionBase + i;
							notificationManager.m_bufferedItems.Add(bufferedItem);
						}
					}
				}
				break;
				case Type.Happy:
				case Type.Sad:
				case Type.LevelUp: {
					// Alpha is 1 - (t-1)^2: it is 0 at t=0, peaks at 1 at t=1 and returns to 0 at
					// t=2, so the icon fades in and out over its life.
					Single alpha = Mathf.Abs(this.m_timer - 1f);
					alpha = 1f - alpha * alpha;
					Vector3 position = this.m_position;
					// These icons rise 10 units per second, starting 5 below the anchor and
					// crossing it at t=0.5.
					position.y += this.m_timer * 10f - 5f;
					NotificationEvent.RenderInstance(cameraInfo, this.m_type, position, this.m_scale, alpha);
					}
				break;
				default: {
					Single alpha = Mathf.Abs(this.m_timer - 1f);
					alpha = 1f - alpha * alpha;
					// Scale grows from 0.75x at the start to 1.25x at t=2, while the icon rises
					// 1.5 units per second.
					Single scale = this.m_scale * (0.75f + this.m_timer * 0.25f);
					Vector3 position = this.m_position;
					position.y += this.m_timer * 1.5f;
					NotificationEvent.RenderInstance(cameraInfo, this.m_type, position, scale, alpha);
					}
				break;
			}
		}
	}

	public static void RenderInstance(RenderManager.CameraInfo cameraInfo, NotificationEvent.Type type, Vector3 position, Single scale, Single alpha) {
		NotificationManager notificationManager = Singleton<NotificationManager>.instance;
		NotificationManager.BufferedItem bufferedItem = default(NotificationManager.BufferedItem);
		bufferedItem.m_position = new Vector4(position.x, position.y, position.z, scale);
		bufferedItem.m_params = new Vector4(0.0f, alpha, 0.0f, 0.0f);
		bufferedItem.m_distanceSqr = Vector3.SqrMagnitude(position - cameraInfo.m_position);
		// Happy maps to slot 153 and LevelDown to 180, above the three problem banks that end at
		// 152.
		bufferedItem.m_regionIndex = 153 + (Int32)type;
		notificationManager.m_bufferedItems.Add(bufferedItem);
	}

	/// <summary>
	/// NotificationRemoval carries no sprite name and is drawn from the problem banks instead.
	/// </summary>
	public enum Type {
		[EnumPosition("BuildingEventHappy", 0)]
		Happy = 0,
		[EnumPosition("BuildingEventSad", 0)]
		Sad = 1,
		[EnumPosition("BuildingEventGainElectricity", 0)]
		GainElectricity = 2,
		[EnumPosition("BuildingEventGainElectricityNegative", 0)]
		LoseElectricity = 3,
		[EnumPosition("BuildingEventGainHappiness", 0)]
		GainHappiness = 4,
		[EnumPosition("BuildingEventGainHappinessNegative", 0)]
		LoseHappiness = 5,
		[EnumPosition("BuildingEventGainHealth", 0)]
		GainHealth = 6,
		[EnumPosition("BuildingEventGainHealthNegative", 0)]
		LoseHealth = 7,
		[EnumPosition("BuildingEventGainPopulation", 0)]
		GainPopulation = 8,
		[EnumPosition("BuildingEventGainPopulationNegative", 0)]
		LosePopulation = 9,
		[EnumPosition("BuildingEventGainTaxes", 0)]
		GainTaxes = 10,
		[EnumPosition("BuildingEventGainTaxesNegative", 0)]
		LoseTaxes = 11,
		[EnumPosition("BuildingEventGainWater", 0)]
		GainWater = 12,
		[EnumPosition("BuildingEventGainWaterNegative", 0)]
		LoseWater = 13,
		[EnumPosition("BuildingEventGainGarbage", 0)]
		GainGarbage = 14,
		[EnumPosition("BuildingEventGainGarbageNegative", 0)]
		LoseGarbage = 15,
		[EnumPosition("BuildingEventLevelUp", 0)]
		LevelUp = 16,
		[EnumPosition("LocationMarkerActiveNormal", 0)]
		LocationMarker = 17,
		[EnumPosition("BuildingEventPollution", 0)]
		Pollution = 18,
		[EnumPosition("BuildingEventNoisePollution", 0)]
		NoisePollution = 19,
		[EnumPosition("BuildingNotificationBulldozer", 0)]
		Bulldozer = 20,
		NotificationRemoval = 21,
		[EnumPosition("IconJunctionTrafficLights", 0)]
		TrafficLightsOn = 22,
		[EnumPosition("IconJunctionNoTrafficLights", 0)]
		TrafficLightsOff = 23,
		[EnumPosition("IconJunctionStopSign", 0)]
		YieldOn = 24,
		[EnumPosition("IconJunctionNoStopSign", 0)]
		YieldOff = 25,
		[EnumPosition("NotificationParkLevelUp", 0)]
		PlayerLevelUp = 26,
		[EnumPosition("NotificationParkLevelDown", 0)]
		LevelDown = 27
	}
}
