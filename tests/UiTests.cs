/*
 * Runs one board session through several small widgets in turn: a link click in the credits, the
 * font update, a vote choice's size, count and border, and the drag of a yes/no card. Console
 * output is captured around the link click so the test can read the line written when a URL is
 * opened.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The small UI parts.</summary>
    public class UiTests : World
    {
        [Fact]
        public void LinksFontsCountsAndCardsBehaveOnTheBoard()
        {
            JoinBoard();
            var credits = Obj("Canvas/Credits").GetComponent<TextMeshProUGUI>();
            var output = new StringWriter();
            // The current writer is kept so it can be put back at once after the click; asserting
            // before restoring would leave later output going to the buffer.
            var console = Console.Out;
            Console.SetOut(output);
            // The credits lie on the screen-space canvas: the click's screen point picks the character.
            var onLink = credits.transform.position + new Vector3(10.5f, 0);
            credits.GetComponent<UnsplashLinkOpener>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = onLink });
            Console.SetOut(console);
            Assert.Contains("OpenURL: https://unsplash.com", output.ToString());

            Click("Canvas/UpdateFonts");
            Assert.All(UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>(true), t => Assert.Equal("Roboto", t.font.name));
            Assert.NotNull(credits.GetComponent<Mask>());

            var votes = Find<VoteManager>();
            votes.votePanel.gameObject.SetActive(true);
            votes.votePanel.voteMultipleChoice.gameObject.SetActive(true);
            var choice = votes.votePanel.voteMultipleChoice.choices[0].GetComponent<VoteChoice>();
            // One frame lets layout run before the choice's size is read.
            Frames(1);
            Assert.Equal(new Vector2(150, 150), choice.rt.sizeDelta);
            choice.SetNbVote(4);
            choice.UpdTxt();
            choice.ManageBorder(3);
            // The border reaches its size over several frames, so this polls instead of asserting
            // at once.
            Until(() => choice.GetComponent<Image>().pixelsPerUnitMultiplier == 3, "the border grows to its size");
            Assert.Equal("4", choice.nbVoteTxt.text);
            Assert.Equal(Vector3.one * 1.4f, choice.nbVoteTxt.transform.localScale);

            votes.votePanel.InitializeVote(VoteModelType.YN, votes.voteManagerData.participants);
            votes.votePanel.voteBool.SpawnSubjectBox("Go?");
            Frames(1);
            var card = votes.votePanel.voteBool.parentSpawn.GetChild(0).gameObject;
            // A drag of 60 snaps the card back to the origin, while the drag of 300 leaves it at
            // 250 or more.
            Host.Commands.Drag(card, new Vector2(60, 0));
            Assert.Equal(Vector2.zero, ((RectTransform)card.transform).anchoredPosition);
            Host.Commands.Drag(card, new Vector2(300, 0));
            Assert.True(((RectTransform)card.transform).anchoredPosition.x >= 250);
            // The frames let the released card record a yes, which sets the vote's data to true.
            Frames(20);
            Assert.True(((BoolVote)votes.votePanel.myVote).voteData);
        }
    }
}
