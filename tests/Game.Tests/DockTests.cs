using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The toy dock (a tone signal at the microphone) and the tablet (figure pads on the screen).
public class DockTests : GameTest
{
	const int BIT_SAMPLES = 2204;	// two decoder windows a bit

	// The 27-bit frame the dock sends for "[DMHHLL]": M, D, parity, HH, parity, LL, parity.
	static int Frame(int iDial, int iMsb, int iLow16)
	{
		int hi = iLow16 >> 8, lo = iLow16 & 0xFF;
		int top = iMsb << 4 | iDial;
		return top << 19 | Parity(top) << 18 | hi << 10 | Parity(hi) << 9 | lo << 1 | Parity(lo);
	}

	static int Parity(int v)
	{
		int p = 0;
		for (; v != 0; v >>= 1) p ^= v & 1;
		return p;
	}

	// Silence, then each bit as a tone of the pair (0/1, 2/3, 4/5 in turn; the lower tone is 1), then silence,
	// at the dock's six frequencies (Hz).
	static float[] Tone(int iFrame)
	{
		double[] freqs = { 19002.4, 19277.1, 19512.2, 19753.1, 20000.0, 20253.2 };
		float[] samples = new float[4410 + 27 * BIT_SAMPLES + 4410];
		for (int b = 0; b < 27; b++)
		{
			int bit = iFrame >> (26 - b) & 1;
			double f = freqs[(b % 3) * 2 + (bit == 1 ? 0 : 1)];
			for (int i = 0; i < BIT_SAMPLES; i++)
				samples[4410 + b * BIT_SAMPLES + i] = (float)(0.5 * Math.Sin(2 * Math.PI * f * i / 44100.0));
		}
		return samples;
	}

	// Pads of a 3-pad figure (mm from the figure table: c-a, c-b, along a-b, across a-b), turned by fAngle, in pixels.
	static List<Touch> Pads(float fDpmm, float fA, float fB, float fAlong, float fAcross, float fAngle, bool bFlip)
	{
		Vector2 origin = new Vector2(300, 400), along = new Vector2(Mathf.Cos(fAngle), Mathf.Sin(fAngle)), across = new Vector2(along.y, -along.x);
		Vector2 a = origin, b = origin + along * 11f * fDpmm;
		Vector2 c = (a + b) / 2 + (along * fAlong + across * fAcross) * fDpmm;
		if (bFlip) { Vector2 t = a; a = b; b = t; }	// c on the other side of the pair as the pads are listed
		return new List<Touch> { Touch(0, a), Touch(1, b), Touch(2, c) };
	}

	static Touch Touch(int id, Vector2 p) { return new Touch { fingerId = id, position = p, phase = TouchPhase.Began }; }

	[Fact]
	public void DockToneAndTabletPadsEachSelectAFigure()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		// Batman (id 2) on the dock with sticker 9 (dial 6).
		EngineHost.MicrophoneSound = Tone(Frame(6, 0, 2));
		DockAndTordeRioHandler handler = (DockAndTordeRioHandler)new GameObject("Dock Handler").AddComponent("DockAndTordeRioHandler");
		EngineHost.RunFrames(70);
		Assert.True(handler.HaveNewFigure());
		Assert.Equal("Batman", FigureManager.GetFigureList()[handler.GetFigureIndex()].Name);
		Assert.Equal(9, handler.GetFigureSticker());
		Assert.True(handler.DetectFromDock());

		// Tablet figure 19 (Superman): pads 23.0/18.2 mm from the aligned pair.
		EngineHost.Touches.AddRange(Pads(((FigureID)UnityEngine.Object.FindObjectOfType(typeof(FigureID))).GetDPMM(), 23.0f, 18.2f, 8.9f, 17.8f, 0f, false));
		EngineHost.RunFrames(3);
		Assert.True(handler.HaveNewFigure());
		Assert.Equal("Superman", FigureManager.GetFigureList()[handler.GetFigureIndex()].Name);
		Assert.Equal(-1, handler.GetFigureSticker());
		Assert.False(handler.DetectFromDock());
	}

	[Theory]
	[InlineData(-1, "[600002]")]
	[InlineData(0, null)]
	[InlineData(9, null)]
	[InlineData(18, null)]
	public void SerialFrameWithAFlippedBitFailsItsParity(int iFlip, string sExpected)
	{
		int frame = Frame(6, 0, 2);
		if (iFlip >= 0)
			frame ^= 1 << iFlip;
		float[] sound = Tone(frame);
		SonicSerial serial = Add<SonicSerial>();
		serial.Init();
		serial.StartRecording();
		for (int i = 0; i < sound.Length; i += 1470)
			serial.onSampleData3(sound, i, Math.Min(1470, sound.Length - i));
		Assert.Equal(sExpected, serial.GetData());
	}

	[Fact]
	public void DockCodesReportOnlyChangesAndFallBackThroughTheIdMap()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		DockAndTordeRioHandler handler = Add<DockAndTordeRioHandler>();
		EngineHost.RunFrame();
		List<FigureInfo> list = FigureManager.GetFigureList();

		foreach (string junk in new[] { null, "600002]", "[60000]", "[000000]", "[00FFFF]", "[6000020" })
		{
			handler.InterpretFigCode(junk);
			Assert.False(handler.HaveNewFigure(), junk);
		}
		handler.InterpretFigCode("xx[600002]");
		Assert.True(handler.HaveNewFigure());
		handler.InterpretFigCode("[600002]");
		Assert.False(handler.HaveNewFigure());	// same figure, same sticker
		handler.InterpretFigCode("[F00002]");
		Assert.True(handler.HaveNewFigure());
		Assert.Equal(10, handler.GetFigureSticker());

		// Iron Man (65537) is not in the DC list: the id map gives the Marvel app's figure, with no sticker.
		handler.InterpretFigCode("[610001]");
		Assert.True(handler.HaveNewFigure());
		Assert.Equal("HeroClix TordeRio Elite Marvel", list[handler.GetFigureIndex()].Name);
		Assert.Equal(-1, handler.GetFigureSticker());

		// Tablet ids: 18 is Batman; 0 and 21 are none; 3 (a Marvel figure) maps to the TordeRio app.
		handler.ResetFigure();
		handler.InterpretFigID(0);
		handler.InterpretFigID(21);
		Assert.False(handler.HaveNewFigure());
		handler.InterpretFigID(18);
		Assert.Equal("Batman", list[handler.GetFigureIndex()].Name);
		handler.InterpretFigID(3);
		Assert.Equal("HeroClix TordeRio", list[handler.GetFigureIndex()].Name);
	}

	[Theory]
	[InlineData(1, 13.4f, 13.4f, 0f, 12.2f, 0f, false)]
	[InlineData(13, 18.2f, 23.0f, -8.9f, 17.8f, 2.0f, true)]
	[InlineData(-1, 30f, 30f, 0f, 29f, 0f, false)]
	public void PadsAreRecognisedInAnyTurnOnceSeenTwice(int iId, float fA, float fB, float fAlong, float fAcross, float fAngle, bool bFlip)
	{
		FigureID figureID = Add<FigureID>();
		figureID.Init();
		EngineHost.Touches.AddRange(Pads(figureID.GetDPMM(), fA, fB, fAlong, fAcross, fAngle, bFlip));
		EngineHost.Touches.RemoveAt(2);
		EngineHost.RunFrame();
		Assert.Equal(-1, figureID.GetFigureID());	// two pads are no figure
		EngineHost.Touches.Clear();
		EngineHost.Touches.AddRange(Pads(figureID.GetDPMM(), fA, fB, fAlong, fAcross, fAngle, bFlip));
		EngineHost.RunFrame();
		Assert.Equal(-1, figureID.GetFigureID());	// first sighting
		Assert.Equal(iId, figureID.GetFigureID());
	}

	[Fact]
	public void FourPadFigureIsRecognised()
	{
		FigureID figureID = Add<FigureID>();
		figureID.Init();
		float dpmm = figureID.GetDPMM();
		// m_figures4 row 0: c at (-3.1, 13.1), d at (11.1, 12.1) from the middle of the aligned pair.
		List<Touch> pads = Pads(dpmm, 13.4f, 15.8f, -3.1f, 13.1f, 0f, false);
		pads.Add(Touch(3, new Vector2(300 + 5.5f * dpmm + 11.1f * dpmm, 400 - 12.1f * dpmm)));
		EngineHost.Touches.AddRange(pads);
		EngineHost.RunFrame();
		figureID.GetFigureID();
		Assert.Equal(21, figureID.GetFigureID());
	}
}
