/*
 * Declares the abstract contract a concrete game supplies: app identity and port, the player's
 * name, colour and ID, background appearance, config update and saving, and hosting, connecting,
 * disconnecting or playing alone. One static slot holds the installed subclass for other code to
 * reach.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

using com.garvilin.Common.Util;
using com.garvilin.Common.Primitive;

using Xamarin.Forms;

using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.Lobby.game
{
	public	abstract	class	GameInfo
	{
		/// <summary>
		/// Settable from anywhere and null until some code assigns a concrete subclass, so readers
		/// must allow for null.
		/// </summary>
		public	static	GameInfo	Instance	{get;set;}

		public	abstract	string	AppName		{get;}
		public	abstract	int		Version     {get;}
		public	abstract	string	GlobalRoom	{get;}
		public	abstract	string	FileName	{get;}

		public	abstract	int		Port		{get;}

		public	abstract	string	PlayerName	{get;set;}
		public	abstract	Color	PlayerColor	{get;set;}

		public	abstract	string	PlayerID	{get;}
		public	abstract	string	PlayerInfo	{get;}

		public	abstract	Color	BackgroundColor			{get;}
		public	abstract	Aspect	BackgroundAspect		{get;}
		public	abstract	bool	IsBackgroundImage		{get;}
		public	abstract	ImageSource	BackgroundImage		{get;}
		public	abstract	LayoutOptions	BackgroundLayout{get;}
		public	abstract	double		BackgroundOpacity	{get;}

		public	abstract	Task		Update(Config config);
		public	abstract	void		UpdateBinding();
		public	abstract	Task		WriteConfig();

		public abstract	void Host(bool isServer, string serverAddress, bool isGallery);
		public abstract	void Connect(string serverAddress, string host, bool isGallery);
		public abstract	void Disconnect();

		public	abstract	void	Single();
	}
}
