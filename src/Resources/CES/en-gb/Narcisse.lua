-- The critic's review of the painting he came to see.
function calculateLine(score)
  if score.originality >= 0.3 then
    return random.line({ "Daring and new. The city will talk about this one.", "I have not seen anything like it." })
  end
  return random.line({ "Competent. People seem to like it, and so, grudgingly, do I.", "It will do. For now." })
end
