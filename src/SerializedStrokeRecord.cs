/*
 * Plain data for stroke-recording state: a required distance, the current stroke, two control
 * points and earlier strokes, each stroke keeping only its times and distance.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializedStrokeRecord {

	public float RequiredDistance { get; set; }
	public SerializedStroke stroke { get; set; }
	public SerializedVector previousControlPoint { get; set; }
	public SerializedVector currentControlPoint { get; set; }
	public SerializedStroke[] strokes { get; set; }

	/// <summary>
	/// A lightweight version of the StrokeRecorder.Stroke class.
	/// </summary>
	[Serializable]
	public class SerializedStroke {
		
		public float time { get; set; }
		public float startTime { get; set; }
		public float distance { get; set; }
	}

}
