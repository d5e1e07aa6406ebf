-- The critic's review of the painting he came to see.
function calculateLine(score)
  if score.originality >= 0.3 then
    return random.line({ "Bold. Everyone will be talking about it.", "Never seen anything like it." })
  end
  return random.line({ "Solid work. People like it, and so do I.", "Good enough, for now." })
end
