// Stand-in for Photon PUN's PhotonView (no network): every view is the local player's; RPCs run the [PunRPC] methods of this GameObject.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Each view takes the next number from 1 up in Awake. In PUN the ID comes from the owning
    /// player's allocation or is set for scene objects.
    /// </summary>
    public class PhotonView : MonoBehaviour
    {
        static int lastViewID;
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        int viewID;

        public int ViewID => viewID;
        /// <summary>
        /// Every view counts as the local player's here. In PUN only the owner's view is IsMine.
        /// </summary>
        public bool IsMine => true;
        public Player Owner => PhotonNetwork.LocalPlayer;

        void Awake()
        {
            viewID = ++lastViewID;
            views[viewID] = this;
        }

        void OnDestroy()
        {
            views.Remove(viewID);
        }

        internal static PhotonView Find(int viewID)
        {
            return views.TryGetValue(viewID, out PhotonView view) && view != null ? view : null;
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target != RpcTarget.Others)
                Execute(methodName, parameters ?? new object[] { null });
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer == PhotonNetwork.LocalPlayer)
                Execute(methodName, parameters ?? new object[] { null });
        }

        void Execute(string methodName, object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true) && Fits(m.GetParameters(), args));
                if (method == null)
                    continue;
                ParameterInfo[] ps = method.GetParameters();
                object[] full = args.Concat(ps.Skip(args.Length).Select(p => p.DefaultValue)).ToArray();
                if (method.Invoke(behaviour, full) is IEnumerator routine)
                    behaviour.StartCoroutine(routine);
                found = true;
            }
            if (!found)
                Debug.LogError("PhotonView with ID " + viewID + " has no [PunRPC] method " + methodName + " that takes these arguments.");
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional))
                return false;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    return false;
            return true;
        }
    }
}
