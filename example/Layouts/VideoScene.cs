// The video browser Video: VideoController with its scroll manager and delete component, the scroll
// view (InfiniteScroll and ItemControllerLimited on its content, rows copied from an Item template),
// the delete and back buttons, the player view and the indicator background.
// Rows are named by their index, top first: "tap 0" opens the first day or plays the first file,
// "tap 0/Toggle" ticks the first file for deletion. The scroll view comes before VideoController,
// so its rows exist when the controller's Start shows the first list.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class VideoScene : ILayout
    {
        public void Register()
        {
            Engine.RegisterScene(Scenes.Video, Video);
        }

        static void Video()
        {
            AudioSource bgm = Bgm();
            Transform c = Canvas("Canvas").transform;
            Label("Title", c, "ビデオ");

            var scroll = Node("VideoScroll", c).AddComponent<ScrollRect>();
            GameObject content = Node("Content", scroll.transform);
            scroll.content = content.AddComponent<RectTransform>();
            var items = content.AddComponent<ItemControllerLimited>();
            InfiniteScroll infinite = content.GetComponent<InfiniteScroll>();
            Set(infinite, "rowCount", 30);

            GameObject deleteBtn = Image("DeleteButton", c).gameObject;
            deleteBtn.AddComponent<Button>();
            Button back = Button("BackButton", c, null, "もどる");
            GameObject indicator = Image("IndicatorBackGround", c, false).gameObject;

            GameObject playView = Node("VideoPlayView", c, false);
            Image("Background", playView.transform);
            var player = playView.AddComponent<MediaPlayerCtrl>();
            RawImage screen = Node("Screen", playView.transform).AddComponent<RawImage>();
            player.m_TargetMaterial = new[] { screen.gameObject };
            var view = playView.AddComponent<VideoPlayView>();
            Set(view, "player", player);
            Set(view, "screen", screen);

            GameObject node = Node("VideoController", c);
            Audio(node, "Sound/31");
            var controller = node.AddComponent<VideoController>();
            Set(node.AddComponent<InfiniteScrollManager>(), "infiniteScroll", infinite);
            node.AddComponent<VideoDeleteComponent>();
            Set(controller, "bgm", bgm);
            Set(controller, "videoView", view);
            Set(controller, "deleteBtn", deleteBtn);
            Set(controller, "indicatorBackGround", indicator);
            UnityEventTools.AddPersistentListener(deleteBtn.GetComponent<Button>().onClick, controller.OnClickDeleteRecord);
            UnityEventTools.AddPersistentListener(back.onClick, controller.OnClickBack);

            Set(items, "controller", controller);
            Set(infinite, "itemPrototype", Row(content.transform, controller));
        }

        /// <summary>The row template: a tap opens its day or plays its file; its toggle ticks the file.</summary>
        static RectTransform Row(Transform parent, VideoController controller)
        {
            GameObject row = Image("Item", parent, false).gameObject;
            var rect = (RectTransform)row.transform;
            rect.sizeDelta = new Vector2(600, 100);
            var item = row.AddComponent<Item>();
            var button = row.AddComponent<Button>();
            UnityEventTools.AddObjectPersistentListener<Item>(button.onClick, controller.OnClickItem, item);
            Set(item, "uiText", Label("Text", row.transform, ""));
            Set(item, "toggle", Toggle("Toggle", row.transform, null));
            return rect;
        }
    }
}
