/*
 * Navigation and editing helpers for HtmlAgilityPack nodes. The sibling helpers step past
 * non-element nodes such as text and comments. NextElement and PreviousElement also climb to
 * ancestors when a node has no sibling in that direction. UnWrap replaces an element in place.
 */
using System.Collections.Generic;
using HtmlAgilityPack;

public static class HtmlNodeExtensions
{
    public static HtmlNode NextSiblingElement(this HtmlNode elt)
    {
        if (elt == null)
            return null;
        if (elt.NextSibling == null)
            return null;
        if (elt.NextSibling.NodeType == HtmlNodeType.Element)
            return elt.NextSibling;
        // Recurses past non-element siblings and returns null when no remaining sibling is an
        // element.
        return NextSiblingElement(elt.NextSibling);
    }

    public static HtmlNode NextElement(this HtmlNode elt)
    {
        if (elt == null)
            return null;
        if (elt.NextSibling == null)
        {
            // Never descends into children: for <div><p>a</p></div><span>, starting from p climbs
            // to div and returns span. At top level the document node is returned rather than
            // null.
            if (elt.ParentNode == null || elt.ParentNode.NodeType == HtmlNodeType.Document)
                return elt.ParentNode;
            return NextElement(elt.ParentNode);
        }
        if (elt.NextSibling.NodeType == HtmlNodeType.Element || elt.NextSibling.NodeType == HtmlNodeType.Document)
            return elt.NextSibling;
        return NextElement(elt.NextSibling);
    }

    public static HtmlNode PreviousSiblingElement(this HtmlNode elt)
    {
        if (elt == null)
            return null;
        if (elt.PreviousSibling == null)
            return null;
        // Unlike the other helpers, skips tags listed in ignoredTags, so a preceding <b> is passed
        // over in favor of the element before it.
        if (elt.PreviousSibling.NodeType == HtmlNodeType.Element && !ignoredTags.Contains(elt.PreviousSibling.Name))
            return elt.PreviousSibling;
        return PreviousSiblingElement(elt.PreviousSibling);
    }

    public static HtmlNode PreviousElement(this HtmlNode elt)
    {
        if (elt == null)
            return null;
        if (elt.PreviousSibling == null)
        {
            if (elt.ParentNode == null || elt.ParentNode.NodeType == HtmlNodeType.Document)
                return elt.ParentNode;
            return PreviousElement(elt.ParentNode);
        }
        if (elt.PreviousSibling.NodeType == HtmlNodeType.Element || elt.PreviousSibling.NodeType == HtmlNodeType.Document)
            return elt.PreviousSibling;
        return PreviousElement(elt.PreviousSibling);
    }

    public static bool UnWrap(this HtmlNode elt, string newName = "")
    {
        if (elt == null)
            return false;
        if (elt.OwnerDocument == null)
            return false;
        if (elt.ParentNode == null)
            return false;

        HtmlNode replacement;
        if (string.IsNullOrWhiteSpace(newName))
        {
            // The inner markup becomes the text of one text node, so <b>x <i>y</i></b> becomes the
            // text x <i>y</i>; given a name, the new element keeps the content but none of the
            // original attributes.
            replacement = elt.OwnerDocument.CreateTextNode(elt.InnerHtml);
        }
        else
        {
            replacement = elt.OwnerDocument.CreateElement(newName);
            replacement.InnerHtml = elt.InnerHtml;
        }
        elt.ParentNode.InsertBefore(replacement, elt);
        elt.Remove();
        return true;
    }

    /// <summary>
    /// Public and mutable, so any change affects every later PreviousSiblingElement call.
    /// </summary>
    public static List<string> ignoredTags = new List<string> { "b", "i", "font", "img", "em", "strong" };
}
