/*
 * Defines integer codes for keyboard keys in separate numeric ranges: numeric keypad 1 to 17,
 * digit keys 100 to 109, letters 200 to 225, function keys 300 to 311, control and editing keys
 * 400 to 425, and punctuation 500 to 514. Shift, Ctrl and Alt are single bits above every key
 * code. A modifier can therefore be added to a key code without colliding with another key.
 * TenkeyMap converts numeric keypad codes to their main-keyboard equivalents.
 */
using System;
using System.Collections.Generic;

namespace com.garvilin.Common.IO
{
	public class KeyCode
	{
				/// <summary>
				/// Numeric keypad codes start at 1, so 0 is not used by any keypad key.
				/// </summary>
				public const int NumPad0 = 1;
				public const int NumPad1 = 2;
				public const int NumPad2 = 3;
				public const int NumPad3 = 4;
				public const int NumPad4 = 5;
				public const int NumPad5 = 6;
				public const int NumPad6 = 7;
				public const int NumPad7 = 8;
				public const int NumPad8 = 9;
				public const int NumPad9 = 10;
				public const int NumPadMultiply = 11;
				public const int NumPadAdd = 12;
				public const int NumPadSubtract = 13;
				public const int NumPadDivide = 14;
				public const int NumPadPeriod = 15;
				public const int NumPadEqual = 16;
				public const int NumPadEnter = 17;
				/// <summary>
				/// Digit codes are contiguous, so Num0 plus d gives the code for digit d; for
				/// example Num0 + 7 = 107 = Num7.
				/// </summary>
				public const int Num0 = 100;
				public const int Num1 = 101;
				public const int Num2 = 102;
				public const int Num3 = 103;
				public const int Num4 = 104;
				public const int Num5 = 105;
				public const int Num6 = 106;
				public const int Num7 = 107;
				public const int Num8 = 108;
				public const int Num9 = 109;
				/// <summary>
				/// Letters are contiguous from A, so A plus a letter's alphabet offset gives its
				/// code; for example C = 200 + 2 = 202.
				/// </summary>
				public const int A = 200;
				public const int B = 201;
				public const int C = 202;
				public const int D = 203;
				public const int E = 204;
				public const int F = 205;
				public const int G = 206;
				public const int H = 207;
				public const int I = 208;
				public const int J = 209; 
				public const int K = 210;
				public const int L = 211;
				public const int M = 212;
				public const int N = 213;
				public const int O = 214;
				public const int P = 215;
				public const int Q = 216;
				public const int R = 217;
				public const int S = 218;
				public const int T = 219;
				public const int U = 220;
				public const int V = 221;
				public const int W = 222;
				public const int X = 223;
				public const int Y = 224;
				public const int Z = 225;
				/// <summary>
				/// F1 is 300, so function key Fn has code 299 + n; for example F12 = 311.
				/// </summary>
				public const int F1 = 300;
				public const int F2 = 301;
				public const int F3 = 302;
				public const int F4 = 303;
				public const int F5 = 304;
				public const int F6 = 305;
				public const int F7 = 306;
				public const int F8 = 307;
				public const int F9 = 308;
				public const int F10 = 309; 
				public const int F11 = 310;
				public const int F12 = 311;
				/// <summary>
				/// Control and editing keys occupy 400 to 425, including the Japanese input keys
				/// Kana, Kanji, ImeConvert and ImeNonConvert.
				/// </summary>
				public const int Backspace = 400;
				public const int Tab = 401;
				public const int Enter = 402;
				public const int Pause = 403;
				public const int CapsLock = 404;
				public const int Kana = 405;    // 日本語漢字かな変換の固定
				public const int Kanji = 406;   // 日本語漢字かな変換の固定
				public const int Escape = 407;
				public const int ImeConvert = 408;      // 日本語変換の固定
				public const int ImeNonConvert = 409;   // 日本語変換の固定
				public const int Space = 410;
				public const int PageUp = 411;
				public const int PageDown = 412;
				public const int End = 413;
				public const int Home = 414;
				public const int Left = 415;
				public const int Up = 416;
				public const int Right = 417;
				public const int Down = 418;
				public const int PrintScreen = 419;
				public const int Insert = 420;
				public const int Delete = 421;
				public const int Win = 422;
				public const int NumLock = 423;
				public const int ScrollLock = 424;
				public const int App = 425;
				/// <summary>
				/// Punctuation keys are named by their unshifted character, following the per-line
				/// comments.
				/// </summary>
				public const int Minus = 500;
				public const int Circumflex = 501;      // ^ on japanese keyboard
				public const int Yen = 502;             // ￥
				public const int At = 503;              // @
				public const int LeftBracket = 504;     // [
				public const int Semicolon = 505;       // ; 
				public const int Colon = 506;           // :
				public const int RightBracket = 507;    // ]
				public const int Comma = 508;           // ,
				public const int Period = 509;          // .
				public const int Slash = 510;           // /
				public const int BackSlash = 511;       // on foreign keyboards '\'
				public const int Equal = 512;
				public const int Apostrophe = 513;
				public const int Grave = 514;           // ` on japanese keyboard
				/// <summary>
				/// Modifiers are the bits 1024, 2048 and 4096, all greater than 514, the largest
				/// key code. Ctrl + Alt + S is therefore 2048 + 4096 + 218 = 6362, and each part
				/// can be recovered.
				/// </summary>
				public const int Shift = 0x0400;
				public const int Ctrl = 0x0800;
				public const int Alt = 0x1000;

				/// <summary>
				/// Keypad + becomes Shift with Semicolon (1024 + 505 = 1529), and keypad * becomes
				/// Shift with Colon, as on a Japanese layout where those shifted keys type + and *.
				/// NumPadEqual has no entry.
				/// </summary>
				public static Dictionary<int, int> TenkeyMap = new Dictionary<int, int>()
				{
					{NumPad0, Num0},
					{NumPad1, Num1},
					{NumPad2, Num2},
					{NumPad3, Num3},
					{NumPad4, Num4},
					{NumPad5, Num5},
					{NumPad6, Num6},
					{NumPad7, Num7},
					{NumPad8, Num8},
					{NumPad9, Num9},
					{NumPadAdd, Shift + Semicolon},
					{NumPadSubtract, Minus},
					{NumPadMultiply, Shift + Colon},
					{NumPadDivide, Slash},
					{NumPadPeriod, Period},
					{NumPadEnter, Enter}
				};

	}
}
