/*
 * Pairs each server call with its request and reply types and funnels them all through send, which
 * maps the request's WWW result into the reply object. Errors thrown while building the reply
 * travel down the stream as OnError, and two known codes are turned into their own exception types
 * first.
 */
using System;
using Davinci;
using Davinci.Unity.Network;
using UniRx;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// One method per server call: sends its request and reads the reply as its response class.
    /// </summary>
    public static class WebAPI
    {
        /// <summary>
        /// Title passes this reply to gv.setLogin, which stores the SessionId that every later
        /// SessionRequest sends.
        /// </summary>
        public static IObservable<Loginv3Response> login(string socialPlatformId)
        {
            return send(new Loginv3Request(socialPlatformId), www => new Loginv3Response(www));
        }

        public static IObservable<GetTrophyInfoResponse> getTrophyInfo()
        {
            return send(new GetTrophyInfoRequest(), www => new GetTrophyInfoResponse(www));
        }

        public static IObservable<SetPasswordResponse> setPassword(string password)
        {
            return send(new SetPasswordRequest(password), www => new SetPasswordResponse(www));
        }

        public static IObservable<CompleteRewardCodeResponse> completeRewardCode(string code)
        {
            return send(new CompleteRewardCodeRequest(code), www => new CompleteRewardCodeResponse(www));
        }

        public static IObservable<ChangeAvatarResponse> changeAvatar(string avatarId)
        {
            return send(new ChangeAvatarRequest(avatarId), www => new ChangeAvatarResponse(www));
        }

        public static IObservable<GetFriendListResponse> getFriendList()
        {
            return send(new GetFriendListRequest(), www => new GetFriendListResponse(www));
        }

        public static IObservable<SendReliefSuppliesResponse> sendReliefSupplies(long[] userIds)
        {
            return send(new SendReliefSuppliesRequest(userIds), www => new SendReliefSuppliesResponse(www));
        }

        public static IObservable<GetRankingDataResponse> getRankingData(gv.RankingTypes rankingType, gv.FilterTypes filterType, string targetId)
        {
            return send(new GetRankingDataRequest(rankingType, filterType, targetId), www => new GetRankingDataResponse(www));
        }

        /// <summary>
        /// Error replies whose codes have their own exception type are thrown as that type.
        /// </summary>
        private static IObservable<T> send<T>(HttpRequest request, Func<WWW, T> read)
        {
            // read is the response constructor; its result becomes the stream's value, and an
            // exception from it becomes the stream's error because the selector runs inside
            // Select.
            return request.Send().Select(www =>
            {
                try
                {
                    return read(www);
                }
                catch (DavinciException e) when (e.Code == ErrorCode.User_Not_Found)
                {
                    // The when filters leave DavinciExceptions with any other code, and every
                    // other exception type, to pass on unchanged.
                    throw new UserNotFoundException(e.RawErrorMessage, e.Text);
                }
                catch (DavinciException e) when (e.Code == ErrorCode.Already_Invite_Complete)
                {
                    // Only the code chooses the type; the raw message and text are carried over.
                    throw new AlreadyInviteCompleteException(e.RawErrorMessage, e.Text);
                }
            });
        }
    }
}
