/*
 * Keeps, for a protobuf-net TypeModel, a static table that gives 241 CLR types a number each, plus
 * small static helpers that each forward a boxed enum value to a typed Read call. The static
 * constructor fills knownTypes once, before the class is first used, so every helper shown here
 * runs against the full table. Numbers are not unique: six game event classes and IEvent all get
 * 11, the message class and IMessage get 12, and the three seat classes and IPlayerSeat get 13,
 * while 10 and 14 through 240 each belong to one type. Each _NNN helper unboxes its argument to
 * one enum type, uses that enum's default when the argument is null, and passes it with the reader
 * to the Read overload for that enum.
 */
using System;
using System.Collections.Generic;

public sealed partial class PlayRealSerializer : ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Lookups match the exact Type object, so a derived type that is not listed has no entry of
	/// its own even when its base class or interface is listed. Because several types share one
	/// number, the number alone cannot tell which type it came from; for example, 11 could be
	/// PlayedAction, NextPlayerTurn or IEvent.
	/// </summary>
	private static readonly Dictionary<Type, int> knownTypes;

	/// <summary>
	/// Does no work, because the table is static: every instance shares the same knownTypes, and
	/// creating instances never rebuilds or changes it.
	/// </summary>
	public PlayRealSerializer()
	{
	}

	/// <summary>
	/// The runtime runs this once, before the first static member access or first instance. If any
	/// Add below throws, the type fails to initialize and every later use of the class throws
	/// TypeInitializationException.
	/// </summary>
	static PlayRealSerializer()
	{
		// The capacity of 241 equals the number of Add calls that follow, so the dictionary does
		// not grow while it is filled; one more entry would still work but would trigger a resize.
		knownTypes = new Dictionary<Type, int>(241);
		// Dictionary.Add throws ArgumentException on a repeated key, so each type may be listed
		// only once, while values may repeat freely. These six event classes all share 11 with the
		// IEvent interface listed further down.
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.GameInitialized), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.NextPlayerTurn), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.PlayedAction), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.CharacterSelection), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.PlayedCard), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.SynchronizationState), 11);
		// Shares 12 with the IMessage interface listed below.
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.Message.Message), 12);
		// These three seat classes share 13 with the IPlayerSeat interface listed below.
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.Players.DistantPlayerSeat), 13);
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.Players.LocalPlayerSeat), 13);
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.Players.RobotPlayerSeat), 13);
		// The only entry with 10, the lowest number in the table; no entry uses 0 through 9.
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.GameState.GameStateBase), 10);
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.GameState.IEvent), 11);
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.Message.IMessage), 12);
		knownTypes.Add(typeof(RentaBex.PlayReal.Plugin.Domain.Players.IPlayerSeat), 13);
		// From here on each line raises the number by one, from 14 here to 240 on the last line,
		// and no number repeats. Inserting a line without renumbering the ones after it would give
		// two types the same number, and Add would not object, because it only rejects repeated
		// types.
		knownTypes.Add(typeof(com.zenmerix.@async.Session), 14);
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData), 15);
		knownTypes.Add(typeof(com.zenmerix.IGameDetails), 16);
		knownTypes.Add(typeof(com.zenmerix.@async.StatusReport), 17);
		knownTypes.Add(typeof(com.zenmerix.@async.NotificationData), 18);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddy), 19);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyList), 20);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnore), 21);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreList), 22);
		knownTypes.Add(typeof(com.zenmerix.@async.KarmaUpdate), 23);
		knownTypes.Add(typeof(com.zenmerix.@async.Packet), 24);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncAuthRequest), 25);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncUnlinkDeviceRequest), 26);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncDeviceUnlinkedRequest), 27);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncConnectedRequest), 28);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncConnectionErrorRequest), 29);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncDisconnectRequest), 30);
		knownTypes.Add(typeof(com.zenmerix.@async.EngageGameRequest), 31);
		knownTypes.Add(typeof(com.zenmerix.@async.GameEngagedRequest), 32);
		knownTypes.Add(typeof(com.zenmerix.@async.DisengageGameRequest), 33);
		knownTypes.Add(typeof(com.zenmerix.@async.GameDisengagedRequest), 34);
		knownTypes.Add(typeof(com.zenmerix.@async.GameCreatedRequest), 35);
		knownTypes.Add(typeof(com.zenmerix.@async.EngageGameWithFriendsRequest), 36);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerJoinedRequest), 37);
		knownTypes.Add(typeof(com.zenmerix.@async.AskServerStatisticsRequest), 38);
		knownTypes.Add(typeof(com.zenmerix.@async.ServerStatisticsRequest), 39);
		knownTypes.Add(typeof(com.zenmerix.@async.EstimateGameEngagementDurationRequest), 40);
		knownTypes.Add(typeof(com.zenmerix.@async.GameEngagementDurationEstimationRequest), 41);
		knownTypes.Add(typeof(com.zenmerix.@async.ActionRequiredRequest), 42);
		knownTypes.Add(typeof(com.zenmerix.@async.CommitActionRequest), 43);
		knownTypes.Add(typeof(com.zenmerix.@async.ActionCommitedRequest), 44);
		knownTypes.Add(typeof(com.zenmerix.@async.MulticastDataRequest), 45);
		knownTypes.Add(typeof(com.zenmerix.@async.ClientDataRequest), 46);
		knownTypes.Add(typeof(com.zenmerix.@async.MulticastChatRequest), 47);
		knownTypes.Add(typeof(com.zenmerix.@async.ClientChatRequest), 48);
		knownTypes.Add(typeof(com.zenmerix.@async.ClientChatBlockedRequest), 49);
		knownTypes.Add(typeof(com.zenmerix.@async.GetChatHistoryRequest), 50);
		knownTypes.Add(typeof(com.zenmerix.@async.ChatHistoryEntry), 51);
		knownTypes.Add(typeof(com.zenmerix.@async.ClientChatHistoryRequest), 52);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerTimeoutRequest), 53);
		knownTypes.Add(typeof(com.zenmerix.@async.ErrorRequest), 54);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerPresenceUpdateRequest), 55);
		knownTypes.Add(typeof(com.zenmerix.@async.GameOverRequest), 56);
		knownTypes.Add(typeof(com.zenmerix.@async.GameOutcomeRequest), 57);
		knownTypes.Add(typeof(com.zenmerix.@async.GameOutcomeConfirmationRequest), 58);
		knownTypes.Add(typeof(com.zenmerix.@async.GameAbortRequest), 59);
		knownTypes.Add(typeof(com.zenmerix.@async.GameAbortedRequest), 60);
		knownTypes.Add(typeof(com.zenmerix.@async.GameAbortedConfirmationRequest), 61);
		knownTypes.Add(typeof(com.zenmerix.@async.GameForfeitRequest), 62);
		knownTypes.Add(typeof(com.zenmerix.@async.GameForfeitedRequest), 63);
		knownTypes.Add(typeof(com.zenmerix.@async.WaitingMessagesRequest), 64);
		knownTypes.Add(typeof(com.zenmerix.@async.WhatsNewPussycatRequest), 65);
		knownTypes.Add(typeof(com.zenmerix.@async.GameStatusReportRequest), 66);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyListRequest), 67);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyListContentRequest), 68);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyPresencePartialUpdateRequest), 69);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyManagementRequest), 70);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyAddedRequest), 71);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyRemovedRequest), 72);
		knownTypes.Add(typeof(com.zenmerix.@async.SubscribePresenceServiceRequest), 73);
		knownTypes.Add(typeof(com.zenmerix.@async.UnsubscribePresenceServiceRequest), 74);
		knownTypes.Add(typeof(com.zenmerix.@async.RegisterPresenceRequest), 75);
		knownTypes.Add(typeof(com.zenmerix.@async.UnregisterPresenceRequest), 76);
		knownTypes.Add(typeof(com.zenmerix.@async.SwitchedToGameRequest), 77);
		knownTypes.Add(typeof(com.zenmerix.@async.EnterLobbyRequest), 78);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyEnteredRequest), 79);
		knownTypes.Add(typeof(com.zenmerix.@async.ExitLobbyRequest), 80);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyExitedRequest), 81);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyPlayerListRequest), 82);
		knownTypes.Add(typeof(com.zenmerix.@async.AskPlayerInfoRequest), 83);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyPlayerInfoRequest), 84);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyCreateGameRequest), 85);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyGameCreatedRequest), 86);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyGameListRequest), 87);
		knownTypes.Add(typeof(com.zenmerix.@async.GameList), 88);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyJoinGameRequest), 89);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyNewPlayerRequest), 90);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyJoinDeniedRequest), 91);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyLeaveGameRequest), 92);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyPlayerLeftGameRequest), 93);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerReplacedRequest), 94);
		knownTypes.Add(typeof(com.zenmerix.@async.LeaveSyncGameRequest), 95);
		knownTypes.Add(typeof(com.zenmerix.@async.ResumeSyncGameRequest), 96);
		knownTypes.Add(typeof(com.zenmerix.@async.AnswerInvitationRequest), 97);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationAnsweredRequest), 98);
		knownTypes.Add(typeof(com.zenmerix.@async.PauseClockRequest), 99);
		knownTypes.Add(typeof(com.zenmerix.@async.ClockPausedRequest), 100);
		knownTypes.Add(typeof(com.zenmerix.@async.ResumeClockRequest), 101);
		knownTypes.Add(typeof(com.zenmerix.@async.ClockResumedRequest), 102);
		knownTypes.Add(typeof(com.zenmerix.@async.GetClocksRequest), 103);
		knownTypes.Add(typeof(com.zenmerix.@async.ClocksStatusRequest), 104);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreListRequest), 105);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreListContentRequest), 106);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreManagementRequest), 107);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreAddedRequest), 108);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreRemovedRequest), 109);
		knownTypes.Add(typeof(com.zenmerix.@async.UserDataUpdateRequiredRequest), 110);
		knownTypes.Add(typeof(com.zenmerix.@async.UpdateUserDataRequest), 111);
		knownTypes.Add(typeof(com.zenmerix.@async.UserDataUpdatedRequest), 112);
		knownTypes.Add(typeof(com.zenmerix.@async.SubscribeToObservableGameListRequest), 113);
		knownTypes.Add(typeof(com.zenmerix.@async.SubscribedToObservableGameListRequest), 114);
		knownTypes.Add(typeof(com.zenmerix.@async.ObservableGameListRequest), 115);
		knownTypes.Add(typeof(com.zenmerix.@async.StartObserveGameRequest), 116);
		knownTypes.Add(typeof(com.zenmerix.@async.StopObserveGameRequest), 117);
		knownTypes.Add(typeof(com.zenmerix.@async.GameObservedRequest), 118);
		knownTypes.Add(typeof(com.zenmerix.@async.GameNotification), 119);
		// An interface listed between concrete classes; it gets its own number, 120, unlike the
		// game interfaces above, which share numbers with their classes.
		knownTypes.Add(typeof(com.zenmerix.IPlayer), 120);
		knownTypes.Add(typeof(com.zenmerix.@async.SmallPlayer), 121);
		knownTypes.Add(typeof(com.zenmerix.@async.GameDetails), 122);
		knownTypes.Add(typeof(com.zenmerix.@async.GameConfiguration), 123);
		knownTypes.Add(typeof(com.zenmerix.@async.GameClock), 124);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationDetails), 125);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerPregameData), 126);
		knownTypes.Add(typeof(com.zenmerix.@async.Message), 127);
		knownTypes.Add(typeof(com.zenmerix.@async.TableRequest), 128);
		knownTypes.Add(typeof(com.zenmerix.@async.ChatRequest), 129);
		knownTypes.Add(typeof(com.zenmerix.@async.AuthRequest), 130);
		knownTypes.Add(typeof(com.zenmerix.@async.DisconnectRequest), 131);
		knownTypes.Add(typeof(com.zenmerix.@async.TableListRequest), 132);
		knownTypes.Add(typeof(com.zenmerix.@async.LurkRequest), 133);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerInfoRequest), 134);
		knownTypes.Add(typeof(com.zenmerix.@async.FindInfoRequest), 135);
		knownTypes.Add(typeof(com.zenmerix.@async.StartGameRequest), 136);
		knownTypes.Add(typeof(com.zenmerix.@async.CompressedTableList), 137);
		knownTypes.Add(typeof(com.zenmerix.@async.CompressedTableListRequest), 138);
		knownTypes.Add(typeof(com.zenmerix.@async.BuddyListRequest), 139);
		knownTypes.Add(typeof(com.zenmerix.@async.YourTurnRequest), 140);
		knownTypes.Add(typeof(com.zenmerix.@async.OKRequest), 141);
		knownTypes.Add(typeof(com.zenmerix.@async.EndMatchRequest), 142);
		knownTypes.Add(typeof(com.zenmerix.@async.NewPlayerRequest), 143);
		knownTypes.Add(typeof(com.zenmerix.@async.LeaveGameRequest), 144);
		knownTypes.Add(typeof(com.zenmerix.@async.ChangeVisibilityRequest), 145);
		knownTypes.Add(typeof(com.zenmerix.@async.InitiateInvitationRequest), 146);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationRequest), 147);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationCancelledRequest), 148);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationDeniedRequest), 149);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationAcceptedRequest), 150);
		knownTypes.Add(typeof(com.zenmerix.@async.RematchAcceptRequest), 151);
		knownTypes.Add(typeof(com.zenmerix.@async.RematchAcceptedRequest), 152);
		knownTypes.Add(typeof(com.zenmerix.@async.RematchInvitationRequest), 153);
		knownTypes.Add(typeof(com.zenmerix.@async.UserAgentRequest), 154);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyContentRequest), 155);
		knownTypes.Add(typeof(com.zenmerix.@async.HotswapTableRequest), 156);
		knownTypes.Add(typeof(com.zenmerix.@async.KickRequest), 157);
		knownTypes.Add(typeof(com.zenmerix.@async.RefreshRightsRequest), 158);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerInfoChangedRequest), 159);
		knownTypes.Add(typeof(com.zenmerix.@async.PingRequest), 160);
		knownTypes.Add(typeof(com.zenmerix.@async.GameStatus), 161);
		knownTypes.Add(typeof(com.zenmerix.@async.ErrorCode), 162);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerSession), 163);
		knownTypes.Add(typeof(com.zenmerix.@async.PartnerToken), 164);
		knownTypes.Add(typeof(com.zenmerix.@async.Credentials), 165);
		knownTypes.Add(typeof(com.zenmerix.@async.Address), 166);
		knownTypes.Add(typeof(com.zenmerix.@async.EmbeddedPayload), 167);
		knownTypes.Add(typeof(com.zenmerix.@async.ContactList), 168);
		knownTypes.Add(typeof(com.zenmerix.@async.ContactLists), 169);
		knownTypes.Add(typeof(com.zenmerix.Player), 170);
		knownTypes.Add(typeof(com.zenmerix.GameData), 171);
		knownTypes.Add(typeof(com.zenmerix.PlayerPreferences), 172);
		knownTypes.Add(typeof(com.zenmerix.Table), 173);
		knownTypes.Add(typeof(com.zenmerix.Client), 174);
		knownTypes.Add(typeof(com.zenmerix.Buddy), 175);
		knownTypes.Add(typeof(com.zenmerix.BuddyList), 176);
		knownTypes.Add(typeof(com.zenmerix.Avatar), 177);
		knownTypes.Add(typeof(com.zenmerix.Rank), 178);
		knownTypes.Add(typeof(com.zenmerix.PlayerRankingUpdate), 179);
		knownTypes.Add(typeof(com.zenmerix.RankingUpdate), 180);
		knownTypes.Add(typeof(com.zenmerix.FinalScore), 181);
		knownTypes.Add(typeof(com.zenmerix.GameRankingInfo), 182);
		knownTypes.Add(typeof(com.zenmerix.GameOutcome), 183);
		knownTypes.Add(typeof(com.zenmerix.PlayerAchievement), 184);
		knownTypes.Add(typeof(com.zenmerix.Achievement), 185);
		knownTypes.Add(typeof(com.zenmerix.PlayerAchievementUpdate), 186);
		knownTypes.Add(typeof(com.zenmerix.AchievementUpdate), 187);
		knownTypes.Add(typeof(com.zenmerix.AccessRights), 188);
		knownTypes.Add(typeof(com.zenmerix.Invitation), 189);
		knownTypes.Add(typeof(com.zenmerix.RematchData), 190);
		knownTypes.Add(typeof(com.zenmerix.game.push.Devices), 191);
		knownTypes.Add(typeof(com.zenmerix.game.push.Device), 192);
		knownTypes.Add(typeof(com.zenmerix.game.push.DeviceType), 193);
		knownTypes.Add(typeof(com.zenmerix.game.push.Notification), 194);
		knownTypes.Add(typeof(com.zenmerix.game.push.PushToDevice), 195);
		knownTypes.Add(typeof(com.zenmerix.game.push.Error), 196);
		knownTypes.Add(typeof(com.zenmerix.game.push.RegisterPushObject), 197);
		knownTypes.Add(typeof(com.zenmerix.game.push.PushObjectRegistration), 198);
		knownTypes.Add(typeof(com.zenmerix.game.push.UnregisterPushObject), 199);
		knownTypes.Add(typeof(com.zenmerix.game.push.PushObjectUnregistered), 200);
		knownTypes.Add(typeof(com.zenmerix.game.push.EnablePushNotification), 201);
		knownTypes.Add(typeof(com.zenmerix.game.push.PushRegistration), 202);
		knownTypes.Add(typeof(com.zenmerix.game.push.PushContext), 203);
		knownTypes.Add(typeof(com.zenmerix.game.push.SteamPushRegistration), 204);
		knownTypes.Add(typeof(com.zenmerix.game.push.SteamPushContext), 205);
		knownTypes.Add(typeof(com.zenmerix.game.push.TokenMessage), 206);
		knownTypes.Add(typeof(com.zenmerix.game.push.InvalidTokenMessage), 207);
		knownTypes.Add(typeof(com.zenmerix.game.push.TokenChangedMessage), 208);
		knownTypes.Add(typeof(com.zenmerix.@async.SteamPlayer), 209);
		// From here the entries are nested types and enums. Every enum with an _NNN helper below
		// carries the number that appears in the helper's name; for example,
		// GameNotification.Event is 224 here and its helper is _224.
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.ActionParam), 210);
		knownTypes.Add(typeof(RentaBex.PlayReal.ColtExpress.Domain.Message.MessageType), 211);
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.OnlineFeature), 212);
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.Requirement), 213);
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.Property), 214);
		knownTypes.Add(typeof(com.zenmerix.@async.StatusReport.PlayerClock), 215);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncAuthRequest.UserAgent), 216);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncConnectionErrorRequest.ConnectionError), 217);
		knownTypes.Add(typeof(com.zenmerix.@async.PlayerTimeoutRequest.PlayerStatus), 218);
		knownTypes.Add(typeof(com.zenmerix.@async.WaitingMessagesRequest.GameMessages), 219);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncBuddyManagementRequest.Operation), 220);
		knownTypes.Add(typeof(com.zenmerix.@async.LobbyJoinDeniedRequest.JoinError), 221);
		knownTypes.Add(typeof(com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation), 222);
		knownTypes.Add(typeof(com.zenmerix.@async.GameObservedRequest.Status), 223);
		knownTypes.Add(typeof(com.zenmerix.@async.GameNotification.Event), 224);
		knownTypes.Add(typeof(com.zenmerix.@async.GameConfiguration.GameMode), 225);
		knownTypes.Add(typeof(com.zenmerix.@async.GameConfiguration.Observers), 226);
		knownTypes.Add(typeof(com.zenmerix.@async.InvitationDetails.Confirmation), 227);
		knownTypes.Add(typeof(com.zenmerix.@async.TableRequest.Type), 228);
		knownTypes.Add(typeof(com.zenmerix.@async.TableRequest.GameDetail), 229);
		knownTypes.Add(typeof(com.zenmerix.@async.BuddyListRequest.Action), 230);
		knownTypes.Add(typeof(com.zenmerix.@async.BuddyListRequest.Kind), 231);
		knownTypes.Add(typeof(com.zenmerix.GameRankingInfo.RankingUpdateCondition), 232);
		knownTypes.Add(typeof(com.zenmerix.Achievement.Type), 233);
		knownTypes.Add(typeof(com.zenmerix.Achievement.Unicity), 234);
		knownTypes.Add(typeof(com.zenmerix.Achievement.Status), 235);
		knownTypes.Add(typeof(com.zenmerix.AccessRights.Right), 236);
		knownTypes.Add(typeof(com.zenmerix.game.push.Devices.Type), 237);
		// Listed here by number, 238, even though its outer type AutomatchGameData appears at 212
		// through 214: the list follows the numbers, not the nesting.
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.Value), 238);
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.Requirement.Function), 239);
		// Highest number in the table; with 10 through 240 plus the repeated 11, 12 and 13 entries
		// the total is 241, matching the capacity set above.
		knownTypes.Add(typeof(com.zenmerix.@async.AutomatchGameData.Requirement.Type), 240);
	}

	/// <summary>
	/// Gives the enum Read a non-generic signature that takes and returns object. It unboxes to
	/// AsyncIgnoreManagementRequest.Operation, the type listed under 222, and the enum result comes
	/// back boxed.
	/// </summary>
	internal static object _222(object value, ProtoBuf.ProtoReader reader)
	{
		// Unboxing a null reference to a value type throws NullReferenceException, so a null value
		// takes the default path instead.
		if (value != null)
		{
			// Unboxing throws InvalidCastException when value holds a boxed type that is not
			// compatible with this enum.
			return Read((com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation)value, reader);
		}
		// default of an enum is its zero value, which is returned by the cast even when no named
		// member equals 0.
		return Read(default(com.zenmerix.@async.AsyncIgnoreManagementRequest.Operation), reader);
	}
	/// <summary>
	/// Same pattern for GameObservedRequest.Status, listed under 223: a boxed Status is unboxed and
	/// forwarded, and null becomes Status value 0.
	/// </summary>
	internal static object _223(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.GameObservedRequest.Status)value, reader);
		}
		return Read(default(com.zenmerix.@async.GameObservedRequest.Status), reader);
	}
	/// <summary>
	/// Same pattern for GameNotification.Event, listed under 224; the reader is passed through
	/// untouched, so any advance of its position happens only inside Read.
	/// </summary>
	internal static object _224(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.GameNotification.Event)value, reader);
		}
		return Read(default(com.zenmerix.@async.GameNotification.Event), reader);
	}
	/// <summary>
	/// Handles GameConfiguration.GameMode, listed under 225; for example, a null argument reaches
	/// Read as (GameMode)0 and a boxed GameMode is forwarded unchanged.
	/// </summary>
	internal static object _225(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.GameConfiguration.GameMode)value, reader);
		}
		return Read(default(com.zenmerix.@async.GameConfiguration.GameMode), reader);
	}
	/// <summary>
	/// Handles GameConfiguration.Observers, listed under 226, the second enum of GameConfiguration;
	/// it shares the null and cast rules of the helpers above.
	/// </summary>
	internal static object _226(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.GameConfiguration.Observers)value, reader);
		}
		return Read(default(com.zenmerix.@async.GameConfiguration.Observers), reader);
	}
	/// <summary>
	/// Handles TableRequest.Type, listed under 228; the cast names the nested enum in full, so it
	/// is not confused with System.Type.
	/// </summary>
	internal static object _228(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.TableRequest.Type)value, reader);
		}
		return Read(default(com.zenmerix.@async.TableRequest.Type), reader);
	}
	/// <summary>
	/// Handles BuddyListRequest.Action, listed under 230; null is read as Action value 0.
	/// </summary>
	internal static object _230(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.BuddyListRequest.Action)value, reader);
		}
		return Read(default(com.zenmerix.@async.BuddyListRequest.Action), reader);
	}
	/// <summary>
	/// Handles BuddyListRequest.Kind, listed under 231, the second enum nested in BuddyListRequest.
	/// </summary>
	internal static object _231(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.BuddyListRequest.Kind)value, reader);
		}
		return Read(default(com.zenmerix.@async.BuddyListRequest.Kind), reader);
	}
	/// <summary>
	/// Handles GameRankingInfo.RankingUpdateCondition, listed under 232, the first helper here for
	/// a type outside the async namespace.
	/// </summary>
	internal static object _232(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.GameRankingInfo.RankingUpdateCondition)value, reader);
		}
		return Read(default(com.zenmerix.GameRankingInfo.RankingUpdateCondition), reader);
	}
	/// <summary>
	/// Handles Achievement.Type, listed under 233; like TableRequest.Type, the full name keeps the
	/// cast off System.Type.
	/// </summary>
	internal static object _233(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.Achievement.Type)value, reader);
		}
		return Read(default(com.zenmerix.Achievement.Type), reader);
	}
	/// <summary>
	/// Handles Achievement.Unicity, listed under 234; a boxed value of another enum, such as
	/// Achievement.Type, fails the cast instead of being converted.
	/// </summary>
	internal static object _234(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.Achievement.Unicity)value, reader);
		}
		return Read(default(com.zenmerix.Achievement.Unicity), reader);
	}
	/// <summary>
	/// Handles Achievement.Status, listed under 235, the last of the three Achievement enums.
	/// </summary>
	internal static object _235(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.Achievement.Status)value, reader);
		}
		return Read(default(com.zenmerix.Achievement.Status), reader);
	}
	/// <summary>
	/// Handles Devices.Type in the push namespace, listed under 237; null is read as Type value 0.
	/// </summary>
	internal static object _237(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.game.push.Devices.Type)value, reader);
		}
		return Read(default(com.zenmerix.game.push.Devices.Type), reader);
	}
	/// <summary>
	/// Handles AutomatchGameData.Requirement.Function, listed under 239, an enum nested two levels
	/// deep.
	/// </summary>
	internal static object _239(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.AutomatchGameData.Requirement.Function)value, reader);
		}
		return Read(default(com.zenmerix.@async.AutomatchGameData.Requirement.Function), reader);
	}
	/// <summary>
	/// Handles AutomatchGameData.Requirement.Type, listed under 240, the highest number in the
	/// table; it follows the same unbox-or-default rule as every helper before it.
	/// </summary>
	internal static object _240(object value, ProtoBuf.ProtoReader reader)
	{
		if (value != null)
		{
			return Read((com.zenmerix.@async.AutomatchGameData.Requirement.Type)value, reader);
		}
		return Read(default(com.zenmerix.@async.AutomatchGameData.Requirement.Type), reader);
	}
}
