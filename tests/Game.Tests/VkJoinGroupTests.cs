/*
 * These tests play the VK community panel against a test VkApi, whose user field is the signed-in
 * player; that player's community ids are kept in user.groups. The constructor signs that user in,
 * and Panel builds a vkJoinGroup whose first frame decides, from the "autologin" preference,
 * whether to check the player's communities. The player is a member of the first community only,
 * so tapping the first join object opens a link. Tapping the second asks for confirmation through
 * a MessageDialog, and confirming adds the second community to the player's groups. Swapping
 * VkApi.VkApiInstance shows a join that does not take effect.
 */
using com.playGenesis.VkUnityPlugin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The VK community panel against the VK stand-in: a player signed in with VK who is in the first community only.
    public class VkJoinGroupTests : GameTest
    {
        readonly VkUser user = new VkUser { id = 77 };

        public VkJoinGroupTests()
        {
            user.groups.Add("97335319");
            VkApi.user = user;
            VkApi.VkApiInstance.Login();
            Host.Prefabs.Register();
            MainCamera();
        }

        static vkJoinGroup Panel()
        {
            var panel = new GameObject("vk").AddComponent<vkJoinGroup>();
            (panel.vkObj, panel.allObj, panel.joinObj1, panel.joinObj2) = (new GameObject("vk panel"), new GameObject("panel"), Button(-2), Button(2));
            panel.joinObj1.AddComponent<Animator>();
            panel.joinObj2.AddComponent<Animator>();
            // One frame runs the panel's start-up, where membership is checked.
            EngineLoop.Frame();
            return panel;
        }

        [Fact]
        public void OnlyAVkPlayerGetsTheCommunitiesChecked()
        {
            PlayerPrefs.SetString("autologin", "vk");
            var vk = Panel();
            // For a VK player the VK panel shows, both communities are checked, and only the first
            // is joined.
            Assert.True(vk.vkObj.activeSelf && vk.isCheck1 && vk.isCheck2 && vk.isJoin1);
            Assert.False(vk.allObj.activeSelf || vk.isJoin2);

            PlayerPrefs.SetString("autologin", "guest");
            var other = Panel();
            // Any other login shows the general panel and checks nothing.
            Assert.True(other.allObj.activeSelf);
            Assert.False(other.vkObj.activeSelf || other.isCheck1 || other.isCheck2);
        }

        [Fact]
        public void AMemberGetsTheLinkAndOthersMayJoin()
        {
            PlayerPrefs.SetString("autologin", "vk");
            var panel = Panel();
            Tap(panel.joinObj1);
            Assert.Equal(new[] { "http://studio.example/vk.html" }, EngineLoop.OpenedURLs);
            Assert.Equal(new[] { "push" }, panel.joinObj1.GetComponent<Animator>().triggers);

            Tap(panel.joinObj2);
            var dialog = Object.FindObjectOfType<MessageDialog>();
            Assert.Equal("Вступить в сообщество\nИгры ВКонтакте?", dialog.text.text);
            var signedIn = VkApi.VkApiInstance;
            // A fresh, signed-out VkApi makes the confirmed join fail, so isJoin2 stays false.
            VkApi.VkApiInstance = new VkApi();
            Tap(dialog.ok);
            Assert.False(panel.isJoin2);

            VkApi.VkApiInstance = signedIn;
            Tap(panel.joinObj2);
            Tap(Object.FindObjectOfType<MessageDialog>().ok);
            // With the signed-in instance restored, the join succeeds and adds the second
            // community's id to the user's groups. As a member, a further tap opens the community
            // page instead of the dialog.
            Assert.True(panel.isJoin2);
            Assert.Contains("78616012", user.groups);
            Tap(panel.joinObj2);
            Assert.Equal("https://vk.com/vkgames", EngineLoop.OpenedURLs[1]);
        }
    }
}
